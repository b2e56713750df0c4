/*
 * Stores hash and unique keys set by subclasses; only the unique key is public.
 */
namespace SOLRELIO.Network
{
    public class ChannelIdentity
    {
        protected int _HashKey;
        protected string _UniqueKey;
    
        public string UniqueKey { get { return _UniqueKey; } }
    }
}
