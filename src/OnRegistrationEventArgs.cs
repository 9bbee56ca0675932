/*
 * Adds no members of its own; the constructor forwards the property name and new value to
 * PropertyChangeEventArgs.
 */
namespace SOLNOTO.BioPlugIn
{
    public class OnRegistrationEventArgs : PropertyChangeEventArgs
    {
        public OnRegistrationEventArgs(string propertyName, object newValue)
            : base(propertyName, newValue)
        {
        }
    }

}
