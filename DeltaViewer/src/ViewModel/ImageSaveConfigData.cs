/*
 * Holds the image-saving settings the view binds to: the save modes, which one is selected, and
 * the target directory. SelectionItem<T> pairs a value with a label and a notifying IsSelected
 * flag. The two modes that need a number use IntParamImageSaveModeItem, whose Parameter carries
 * that number and whose PostDescription is shown after it. ImageSaveConfigData builds the three
 * modes, and its SelectingMode setter leaves exactly one item flagged.
 */
using System.Collections.Generic;
using System.Linq;

namespace DeltaViewer.ViewModel
{
    /// <summary>
    /// カメラで取得された画像(またはデータ)を保存する方式を表します
    /// </summary>
    public enum ImageSaveMode
    {
        /// <summary>
        /// 取得された画像は自動的に保存されません
        /// </summary>
        Manual,

        /// <summary>
        /// 取得された画像のうち、1枚以上の一定間隔で区切られた画像を自動保存します
        /// </summary>
        ByCount,

        /// <summary>
        /// 決まった時間(あるいは最大時間)に1枚以上の画像を自動保存します
        /// </summary>
        ByTime
    }
    
    /// <summary>
    /// One choice in a list; only IsSelected raises change notices.
    /// </summary>
    public class SelectionItem<T> : ObservableObject
    { 
		bool isSelected;

		public SelectionItem(T item, string description)
        {
            this.Item = item;
            this.Description = description;
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;

                this.RaisePropertyChangedEvent(nameof(IsSelected));
            }
        }
        
        public T Item { get; }

        public string Description { get; }
    }

    public class ImageSaveModeItem : SelectionItem<ImageSaveMode>
    {
        public ImageSaveModeItem(ImageSaveMode item, string description) : base(item, description)
        {
        }
    }

    public class IntParamImageSaveModeItem : ImageSaveModeItem
    {
        public IntParamImageSaveModeItem(ImageSaveMode item, string description, int initialValue, string postDescription) : base(item, description)
        {
            this.Parameter = initialValue;
            this.PostDescription = postDescription;
        }

        /// <summary>
        /// Writable but raises no change notice, unlike IsSelected.
        /// </summary>
        public int Parameter { get; set; }

        public string PostDescription { get; }
    }

    /// <summary>
    /// 画像保存設定のビューとビューモデルです
    /// </summary>
    public class ImageSaveConfigData : ObservableObject
    {
        ImageSaveModeItem selectingMode;
        /// <summary>
        /// Starts as the user's documents folder with a trailing backslash.
        /// </summary>
        string directory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\";
     
        public ImageSaveConfigData()
        {
            // The list fixes the defaults: Manual, one in every 1 image, and one every 1000
            // milliseconds.
            this.SaveModes = new List<ImageSaveModeItem>
            {
                new ImageSaveModeItem(ImageSaveMode.Manual, "Manual"),
                new IntParamImageSaveModeItem(ImageSaveMode.ByCount, "Save one every", 1, "images"),
                new IntParamImageSaveModeItem(ImageSaveMode.ByTime, "Save one every", 1000, "milliseconds (at most)")
            };
            // Manual is the selection at start.
            this.SelectingMode = this.SaveModes.First();
            this.SaveModes.First().IsSelected = true;
        }
      
        /// <summary>
        /// 選択されている保存モードです
        /// </summary>
        public ImageSaveModeItem SelectingMode
        {
            get { return this.selectingMode; }
            set
            {
                // Every item's flag is cleared before the new one is set, so exactly one item is
                // flagged. No notice is raised for SelectingMode itself, and a null value throws
                // on the last line after the flags are cleared.
                this.selectingMode = value;
                foreach (var mode in this.SaveModes)
                {
                    mode.IsSelected = false;
                }
                selectingMode.IsSelected = true;
            }
        }

        public IEnumerable<ImageSaveModeItem> SaveModes { get;  }

        /// <summary>
        /// Every set raises a change notice; the path is stored as given.
        /// </summary>
        public string Directory
        {
            get { return this.directory; }
            set
            {
                this.directory = value;
                this.RaisePropertyChangedEvent(nameof(Directory));
            }
        }
    }
}
