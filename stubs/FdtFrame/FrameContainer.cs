// Stands in for the FDT frame's side of a DTM: the container it hands over in IDtm.Environment and the events the
// DTM reports through it (answers to asynchronous requests, online state, messages for the user, progress).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Jigfdt.Fdt100;

namespace StandIns.FdtFrame
{
    public sealed class FrameContainer : IFdtContainer, IDtmEvents, IDtmSingleDeviceDataAccessEvents
    {
        private readonly object _Lock = new object();
        private readonly Dictionary<string, bool> _Finished = new Dictionary<string, bool>();
        private readonly Dictionary<string, string> _Responses = new Dictionary<string, string>();
        private readonly List<string> _Messages = new List<string>();
        private readonly TextWriter _Output;

        public FrameContainer(TextWriter output)
        {
            _Output = output;
        }

        public bool Online { get; private set; }

        /// <summary>
        /// The messages the DTM gave for the user, in their order.
        /// </summary>
        public IList<string> Messages
        {
            get { lock (_Lock) return _Messages.ToArray(); }
        }

        /// <summary>
        /// Waits for the end of the request of the invoke id (upload, download, invoked function);
        /// its result, or null when it did not end in time.
        /// </summary>
        public bool? WaitFinished(string invokeId, int timeoutMilliseconds)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMilliseconds);
            lock (_Lock)
            {
                bool result;
                while (!_Finished.TryGetValue(invokeId, out result))
                {
                    TimeSpan left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero)
                        return null;
                    Monitor.Wait(_Lock, left);
                }
                return result;
            }
        }

        /// <summary>
        /// Waits for the answer to an asynchronous item request; null when none came in time.
        /// </summary>
        public string WaitResponse(string invokeId, int timeoutMilliseconds)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMilliseconds);
            lock (_Lock)
            {
                string response;
                while (!_Responses.TryGetValue(invokeId, out response))
                {
                    TimeSpan left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero)
                        return null;
                    Monitor.Wait(_Lock, left);
                }
                return response;
            }
        }

        private void Finish(string invokeId, bool success)
        {
            lock (_Lock)
            {
                _Finished[invokeId] = success;
                Monitor.PulseAll(_Lock);
            }
        }

        private void Respond(string invokeId, string response)
        {
            lock (_Lock)
            {
                _Responses[invokeId] = response;
                Monitor.PulseAll(_Lock);
            }
        }

        public void OnDownloadFinished(string systemTag, string invokeId, bool success)
        {
            _Output.WriteLine("   [frame] download {0} of {1} finished: {2}", invokeId, systemTag, success);
            Finish(invokeId, success);
        }

        public void OnUploadFinished(string systemTag, string invokeId, bool success)
        {
            _Output.WriteLine("   [frame] upload {0} of {1} finished: {2}", invokeId, systemTag, success);
            Finish(invokeId, success);
        }

        public void OnInvokedFunctionFinished(string invokeId, bool success)
        {
            _Output.WriteLine("   [frame] function {0} finished: {1}", invokeId, success);
            Finish(invokeId, success);
        }

        public void OnErrorMessage(string systemTag, string errorMessage)
        {
            _Output.WriteLine("   [frame] message from {0}: {1}", systemTag, errorMessage);
            lock (_Lock) _Messages.Add(errorMessage);
        }

        public void OnProgress(string systemTag, short percent, string description, bool show)
        {
            if (show)
                _Output.WriteLine("   [frame] progress of {0}: {1}% {2}", systemTag, percent, (description ?? string.Empty).Trim().Replace(Environment.NewLine, ", "));
        }

        public void OnOnlineStateChanged(string systemTag, bool online)
        {
            _Output.WriteLine("   [frame] {0} is {1}", systemTag, online ? "online" : "offline");
            Online = online;
        }

        public void OnItemListResponse(string invokeId, string itemList)
        {
            Respond(invokeId, itemList);
        }

        public void OnReadResponse(string invokeId, string itemList)
        {
            Respond(invokeId, itemList);
        }

        public void OnWriteResponse(string invokeId, string itemList)
        {
            Respond(invokeId, itemList);
        }
    }
}
