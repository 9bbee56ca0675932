namespace SOLNOTO.BioPlugIn
{
    /// <summary>
    /// Carries the new configuration value as a property-change notice.
    /// </summary>
    public class OnConfigurationEventArgs : PropertyChangeEventArgs
    {
        public OnConfigurationEventArgs(string propertyName, object newValue)
            : base(propertyName, newValue)
        {
        }
    }
}
