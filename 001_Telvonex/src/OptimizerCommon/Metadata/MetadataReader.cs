/*
 * Reads recorded metadata for several device items at once, one thread-pool task per item. Each
 * packet's metadata string, UTC timestamp, source item and the caller's cookie go to the abstract
 * HandleMetadata. Each task opens a playback source and walks it forward from From or backward
 * from To. It stops when it leaves the window, runs out of packets or sees cancellation, then
 * closes the source. Subclasses decide what a packet means, and HandleMetadata may be called from
 * several tasks at the same time.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.LoggerRegistryConfig;
using VideoOS.Platform;
using VideoOS.Platform.Data;

namespace Telvonex.OptimizerCommon.Metadata
{
    abstract class MetadataReader
    {
        /// <summary>
        /// Reads metadata from each item in <c>deviceItemList</c> between <c>searchParameters.From</c>
        /// and <c>searchParameters.To</c> in the order specified by <c>searchParameters.AscendingOrder</c>.
        /// 
        /// For each metadata packet, <c>HandleMetadata</c> is called.
        /// </summary>
        /// <param name="deviceItemList"></param>
        /// <param name="ct"></param>
        public virtual async Task StartAsync(IEnumerable<Item> deviceItemList, SearchParameters searchParameters, CancellationToken ct = default(CancellationToken))
        {
            var readMetadataTaskList = new List<Task>();
            foreach (var device in deviceItemList)
            {
                // The type pattern also drops null entries from the list.
                if (device is Item item)
                {
                    var task = ReadMetadataAsync(item, searchParameters, ct);
                    readMetadataTaskList.Add(task);
                }
            }
            // Await rethrows the first fault of any task; MIPException never reaches here because
            // each task catches and logs it.
            await Task.WhenAll(readMetadataTaskList);
        }

        private Task ReadMetadataAsync(Item metaDataItem, SearchParameters searchParameters, CancellationToken ct)
        {
            // The token is only polled between packets and is not passed to Task.Run, so
            // cancellation ends the loops early and the tasks complete normally.
            return Task.Run(() =>
            {
                MetadataPlaybackSource playbackSource = null;
                try
                {
                    playbackSource = new MetadataPlaybackSource(metaDataItem);
                    playbackSource.Init();

                    if (searchParameters.AscendingOrder)
                    {
                        MetadataPlaybackData metadataData = playbackSource.GetNext(searchParameters.From);
                        while (!ct.IsCancellationRequested && metadataData != null)
                        {
                            // `MetadataPlaybackData.DateTime` doesn't contain the kind
                            var metadataTimestamp = metadataData.DateTime.ToUniversalTime();
                            // With Unspecified kind, ToUniversalTime treats both values as local,
                            // so they shift alike. The forward walk stops at the first packet
                            // after To, so a packet stamped exactly at To is still handled.
                            if (metadataTimestamp > searchParameters.To.ToUniversalTime())
                            {
                                break;
                            }
                            var metadataContent = metadataData.Content;
                            string metadataString = metadataContent.GetMetadataString();
                            this.HandleMetadata(metadataString, metadataTimestamp, metaDataItem, searchParameters.Cookie);
                            metadataData = playbackSource.GetNext();
                        }
                    }
                    else
                    {
                        MetadataPlaybackData metadataData = playbackSource.GetAtOrBefore(searchParameters.To);
                        while (!ct.IsCancellationRequested && metadataData != null)
                        {
                            // `MetadataPlaybackData.DateTime` doesn't contain the kind
                            var metadataTimestamp = metadataData.DateTime.ToUniversalTime();
                            // Going backward, packets arrive newest first and the walk stops at
                            // the first one earlier than From, so From itself is inclusive.
                            if (metadataTimestamp < searchParameters.From.ToUniversalTime())
                            {
                                break;
                            }

                            var metadataContent = metadataData.Content;
                            string metadataString = metadataContent.GetMetadataString();
                            this.HandleMetadata(metadataString, metadataTimestamp, metaDataItem, searchParameters.Cookie);
                            metadataData = playbackSource.GetPrevious();
                        }
                    }
                }
                catch (MIPException e)
                {
                    Log.Error($"Failed to retrieve metadata from {metaDataItem.Name}", e);
                }
                finally
                {
                    // Runs on every exit, including break and cancellation; the null check covers
                    // a constructor that threw.
                    playbackSource?.Close();
                }
                return;
            });
        }

        protected abstract void HandleMetadata(string metadata, DateTime timestamp, Item source, object cookie);
    }
}
