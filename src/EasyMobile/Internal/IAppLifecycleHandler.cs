namespace EasyMobile.Internal
{
    /// <summary>
    /// App lifecycle handler interface.
    /// </summary>
    public interface IAppLifecycleHandler
    {
        /// <summary>
        /// Names and signatures match Unity's MonoBehaviour messages, so a MonoBehaviour can
        /// forward its own calls unchanged.
        /// </summary>
        void OnApplicationFocus(bool isFocus);

        void OnApplicationPause(bool isPaused);

        void OnApplicationQuit();
    }
}
