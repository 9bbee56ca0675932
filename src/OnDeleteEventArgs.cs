namespace SOLNOTO.BioPlugIn
{
    /// <summary>
    /// Carries the new delete value as a property-change notice.
    /// </summary>
    public class OnDeleteEventArgs : PropertyChangeEventArgs
    {
        public OnDeleteEventArgs(string propertyName, object newValue)
            : base(propertyName, newValue)
        {
        }
    }
}
