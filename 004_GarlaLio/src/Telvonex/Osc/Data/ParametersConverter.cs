/*
 * Maps a JSON object whose keys are parameter names to a List<Parameter> and back, copying each
 * key into the Parameter's Name. For example, {"a":{...},"b":{...}} reads as two parameters named
 * "a" and "b".
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Telvonex.Osc.Data
{
    class ParametersConverter : JsonConverter<List<Parameter>>
    {
        public override List<Parameter> ReadJson(JsonReader reader, Type objectType, List<Parameter> existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            var list = new List<Parameter>();

            var current = string.Empty;
            // The reader begins on the outer StartObject, so the first Read lands on a key.
            // Deserialize consumes each nested object up to its own EndObject. The outer
            // EndObject, or any value that is not an object, ends the loop and returns what was
            // gathered so far.
            while (reader.Read())
            {
                switch (reader.TokenType)
                {
                    case JsonToken.PropertyName:
                        {
                            current = reader.Value.ToString();
                            break;
                        }

                    case JsonToken.StartObject:
                        {
                            var parameter = serializer.Deserialize<Parameter>(reader);
                            parameter.Name = current;
                            list.Add(parameter);
                            break;
                        }

                    case JsonToken.EndObject:
                    default:
                        {
                            return list;
                        }
                }
            }

            return list;
        }

        public override void WriteJson(JsonWriter writer, List<Parameter> value, JsonSerializer serializer)
        {
            writer.WriteStartObject();
            
            foreach (var parameter in value)
            {
                writer.WritePropertyName(parameter.Name);
                serializer.Serialize(writer, parameter); 
            }

            writer.WriteEndObject();
        }
    }
}
