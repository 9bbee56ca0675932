/*
 * Adds no members of its own; its constructor hands both the property name and the new value to
 * PropertyChangeEventArgs.
 */
namespace SOLNOTO.BioPlugIn
{
    public class OnIdentificationEventArgs : PropertyChangeEventArgs
    {
        public OnIdentificationEventArgs(string propertyName, object newValue) 
            : base(propertyName, newValue)
        {
        }
    }
}
