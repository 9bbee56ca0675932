namespace SOLNOTO.BioPlugIn
{
    /// <summary>
    /// Carries the new change value as a property-change notice.
    /// </summary>
    public class OnChangeEventArgs : PropertyChangeEventArgs
    {
        public OnChangeEventArgs(string propertyName, object newValue)
            : base(propertyName, newValue)
        {
        }
    }
}
