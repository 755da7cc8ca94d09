/*
 * Immutable name-value pair; the value is empty when only a name is given.
 */
namespace DeltaViewer.ViewModel
{
    /// <summary>
    /// カメラの属性の名前と値の組です
    /// </summary>
    internal struct CameraAttribute
    {
        public CameraAttribute(string name, string value = "")
        {
            this.Name = name;
            this.Value = value;
        }

        public string Name { get; }

        public string Value { get; }
    }
}
