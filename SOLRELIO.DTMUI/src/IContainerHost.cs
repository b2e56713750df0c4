namespace SOLRELIO.Controls
{
    /// <summary>
    /// The WPF content an ActiveX control of a DTM puts into its SOLRELIOElementHost: initialized
    /// with the FDT function the control was opened for, it builds its view (ContentView) and follows
    /// the DTM's online state.
    /// </summary>
    public interface IContainerHost
    {
        object ContentView { get; }

        void Initialize(int functionID);

        void OnOnlineStateChanged(bool state);
    }
}
