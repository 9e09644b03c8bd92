// Stand-in for the maker's host program side of a plug-in (not served): the base class a host creates its
// plug-in loaders from. Written from 002's BrarenixLoader. The host calls Initialized() once, then Event()
// for each event; the base handles none. It is the localizer a loader hands LocalizationManager; this host
// has no translations of its own, so texts come back as given.
using Brarenix.Localize;

namespace Brarenix.BrarenixNet.Common
{
    public abstract class BrarenixLoaderBase : ILocalizer
    {
        public virtual void Initialized() { }

        /// <summary>True when the event was handled and the host should not pass it on.</summary>
        public virtual bool Event(ClrInterface.ClrEvent pEvent) { return false; }

        public virtual string LocalizeString(string text) { return text; }
    }
}
