namespace FENLAVIK.UI.Views.TreeView
{
    /// <summary>
    /// Tree view that maps image keys to image list indexes, used with the image index overloads of
    /// AddNode.
    /// </summary>
    public interface IDataModelTreeViewView : ITreeViewView
    {
        /// <summary>
        /// Gets the ImageIndex for the provided key.
        /// </summary>
        /// <param name="key">Image key.</param>
        /// <returns>Index for the given key.</returns>
        int ImageIndexOfKey( string key );
    }
}
