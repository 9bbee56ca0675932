/*
 * Adds no members of its own; the constructor passes both arguments unchanged to
 * PropertyChangeEventArgs.
 */
namespace SOLNOTO.BioPlugIn
{
    public class OnScannerListEventArgs : PropertyChangeEventArgs
    {
        public OnScannerListEventArgs(string propertyName, object newValue)
            : base(propertyName, newValue)
        {
        }
    }
}
