/*
 * Holds the camera, verb, command text, parameters and optional caller data for one driver
 * command, all fixed by the constructor because every setter is private.
 */
using System;
using System.Windows.Forms;
using VideoOS.Platform;

namespace Telvonex.OptimizerCommon.DriverCommands
{
    internal class SendCommandEventArgs
    {
        /// <summary>
        /// If the caller leaves out userData, UserData stays null.
        /// </summary>
        public SendCommandEventArgs(FQID cameraId, Verb verb, string command, string parameters, Object userData = null)
        {
            CameraId = cameraId;
            Verb = verb;
            Command = command;
            Parameters = parameters;
            UserData = userData;
        }
       
        public FQID CameraId { get; private set; }
        public Verb Verb { get; private set; }
        public string Command { get; private set; }
        public string Parameters { get; private set; }
        public Object UserData { get; private set; }
    }
}
