/*
 * Adds no members of its own; the constructor passes the property name and new value straight to
 * PropertyChangeEventArgs.
 */
namespace SOLNOTO.BioPlugIn
{
    public class OnCacheEventArgs : PropertyChangeEventArgs
    {
        public OnCacheEventArgs(string propertyName, object newValue)
            : base(propertyName, newValue)
        {
        }
    }
}
