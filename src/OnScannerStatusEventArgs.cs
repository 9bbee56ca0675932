/*
 * Adds no members of its own; the constructor forwards the property name and new value to
 * PropertyChangeEventArgs.
 */
namespace SOLNOTO.BioPlugIn
{
    public class OnScannerStatusEventArgs : PropertyChangeEventArgs
    {
        public OnScannerStatusEventArgs(string propertyName, object newValue)
            : base(propertyName, newValue)
        { 
        }
    }
}
