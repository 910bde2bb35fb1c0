/*
 * Connection arguments that add a Setting string to the inherited connection type and download
 * mode.
 */
namespace NORRILIA.Layers.Communication
{
    public class UsbConnectionEventArgs : AbstractConnectionEventArgs
    {
        #region Properties

        public string Setting
        {
            get;
            set;
        }

        #endregion
    }
}
