/*
 * Reassembles a file sent in base64 chunks: Init sets the completion callback, StartFilePacket
 * resets the buffer and records the real length, ReceiveFilePacket decodes and appends each chunk,
 * and EndFilePacket hands over the result.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Priteza.WP.Utils.Logging;

namespace FrontEnd.UnityGL.Interaction.Storage
{
    class ExternalFileReciever : MonoBehaviour
    {
        Action<byte[]> onDone;
        List<byte> bytes = new List<byte>();
        int packetLength;

        public void Init(Action<byte[]> onDone)
        {
            this.onDone = onDone;
        }

        public void StartFilePacket(int length)
        {
            bytes = new List<byte>();
            packetLength = length;
            ViLogger.Trace("Started receiving " + packetLength + " bytes");
        }

        public void ReceiveFilePacket(object command)
        {
            // Each command must be a string holding complete base64 by itself; otherwise the cast
            // or the decode throws.
            var chunk = (string)command;
            ViLogger.Trace("Decoding " + chunk.Length + " length base64 string.");
            var decoded = Convert.FromBase64String(chunk);
            ViLogger.Trace("Adding " + decoded.Length + " bytes to result.");
            bytes.AddRange(decoded);
        }

        public void EndFilePacket()
        {
            ViLogger.Trace("Ended receiving " + bytes.Count + " bytes. Taking first " + packetLength + " bytes.");
            // Bytes past the announced length are cut off, e.g. length 5 with 6 decoded bytes
            // yields 5; if fewer arrived, all of them are passed.
            onDone.Invoke(bytes.Take(packetLength).ToArray());
        }
    }
}
