namespace DeltaViewer.ViewModel
{
    /// <summary>
    /// The settings every device shares: the visibility of the parameter tree and the image save
    /// configuration.
    /// </summary>
    class CommonConfiguration
    {
        public ParameterVisibility CurrentVisibility { get; set; } = ParameterVisibility.Beginner;

        public ImageSaveConfigData ImageSaveConfig { get; } = new ImageSaveConfigData();
    }
}
