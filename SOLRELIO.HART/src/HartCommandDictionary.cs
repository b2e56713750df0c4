/*
 * Dictionary from a string key to a list of HartParamInfo entries; Dispose empties it, and the
 * private overload is only ever called with true.
 */
using System.Collections.Generic;


namespace SOLRELIO.HART
{

    /// <summary>
    /// Store hart command parameter list
    /// </summary>
    public class HartCommandDictionary : Dictionary<string, List<HartParamInfo>>, System.IDisposable
    {
        public void Dispose()
        {
            this.Dispose(true);

            System.GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Clearing drops every key and its parameter list.
                this.Clear();
            }

        }

    }

}
