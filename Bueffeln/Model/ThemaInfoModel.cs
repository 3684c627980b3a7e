/*
 * Holds the bindable state of a topic info screen: a description, a start button, a download
 * progress block, details of one file, a purchase label and button, and an image. Each setter
 * passes its value and name to RaisePropertyChanged from DtoBase, so bound controls update.
 */
using System;
using Xamarin.Forms;
using Bueffeln.Dtos;

namespace Bueffeln.Model
{
    public class ThemaInfoModel : DtoBase
    {
        /// <summary>
        /// This backing field is public; writing it directly bypasses RaisePropertyChanged, so
        /// bindings see only changes made through SetCurrentThema.
        /// </summary>
        public bool setCurrentThema;
        public bool SetCurrentThema
        {
            get
            {
                return this.setCurrentThema;
            }
            set
            {
                RaisePropertyChanged(value, ref this.setCurrentThema, nameof(SetCurrentThema));
            }
        }

        private string beschreibung;
        public string Beschreibung
        {
            get
            {
                return this.beschreibung;
            }
            set
            {
                RaisePropertyChanged(value, ref this.beschreibung, nameof(Beschreibung));
            }
        }

        private string buttonText;
        public string ButtonText
        {
            get
            {
                return this.buttonText;
            }
            set
            {
                RaisePropertyChanged(value, ref this.buttonText, nameof(ButtonText));
            }
        }

        /// <summary>
        /// ButtonLock, ButtonVisible and IsStartCommandButtonEnabled are separate flags; only
        /// IsStartCommandButtonEnabled starts true, the other two start false.
        /// </summary>
        private bool buttonLock;
        public bool ButtonLock
        {
            get
            {
                return this.buttonLock;
            }
            set
            {
                RaisePropertyChanged(value, ref this.buttonLock, nameof(ButtonLock));
            }
        }

        private bool buttonVisible;
        public bool ButtonVisible
        {
            get
            {
                return this.buttonVisible;
            }
            set
            {
                RaisePropertyChanged(value, ref this.buttonVisible, nameof(ButtonVisible));
            }
        }

        /// <summary>
        /// In the progress block, the flag shows the bar, PercentProgress holds its value and
        /// ProgressText its caption. The range of PercentProgress is left to the code that sets it.
        /// </summary>
        private bool progressBarVisible;
        public bool ProgressBarVisible
        {
            get
            {
                return this.progressBarVisible;
            }
            set
            {
                RaisePropertyChanged(value, ref this.progressBarVisible, nameof(ProgressBarVisible));
            }
        }

        private double percentProgress;
        public double PercentProgress
        {
            get
            {
                return this.percentProgress;
            }
            set
            {
                RaisePropertyChanged(value, ref this.percentProgress, nameof(PercentProgress));
            }
        }

        /// <summary>
        /// As a long, FileSize holds sizes beyond the int range. With FilePath and CreationFileDate
        /// it describes one file, defaulting to 0, null and DateTime.MinValue.
        /// </summary>
        private long fileSize;
        public long FileSize
        {
            get
            {
                return this.fileSize;
            }
            set
            {
                RaisePropertyChanged(value, ref this.fileSize, nameof(FileSize));
            }
        }

        private string filePath;
        public string FilePath
        {
            get
            {
                return this.filePath;
            }
            set
            {
                RaisePropertyChanged(value, ref this.filePath, nameof(FilePath));
            }
        }

        private DateTime creationFileDate;
        public DateTime CreationFileDate
        {
            get
            {
                return this.creationFileDate;
            }
            set
            {
                RaisePropertyChanged(value, ref this.creationFileDate, nameof(CreationFileDate));
            }
        }

        private string progressText;
        public string ProgressText
        {
            get
            {
                return this.progressText;
            }
            set
            {
                RaisePropertyChanged(value, ref this.progressText, nameof(ProgressText));
            }
        }

        /// <summary>
        /// The purchase label text pairs with KaufenButtonVisible, which starts false, so the
        /// purchase button is hidden until code shows it.
        /// </summary>
        private string kaufenLabelText;
        public string KaufenLabelText
        {
            get
            {
                return this.kaufenLabelText;
            }
            set
            {
                RaisePropertyChanged(value, ref this.kaufenLabelText, nameof(KaufenLabelText));
            }
        }

        private bool kaufenButtonVisible;
        public bool KaufenButtonVisible
        {
            get
            {
                return this.kaufenButtonVisible;
            }
            set
            {
                RaisePropertyChanged(value, ref this.kaufenButtonVisible, nameof(KaufenButtonVisible));
            }
        }

        /// <summary>
        /// Starts true, so the start command stays enabled until code turns it off.
        /// </summary>
        private bool isStartCommandButtonEnabled = true;
        public bool IsStartCommandButtonEnabled
        {
            get
            {
                return this.isStartCommandButtonEnabled;
            }
            set
            {
                RaisePropertyChanged(value, ref this.isStartCommandButtonEnabled, nameof(IsStartCommandButtonEnabled));
            }
        }

        /// <summary>
        /// Starts false; this class never sets it itself and only carries the flag for bindings.
        /// </summary>
        private bool downloadFinished;
        public bool DownloadFinished
        {
            get
            {
                return this.downloadFinished;
            }
            set
            {
                RaisePropertyChanged(value, ref this.downloadFinished, nameof(DownloadFinished));
            }
        }

        /// <summary>
        /// Image for the screen, null until set.
        /// </summary>
        private ImageSource bueffelImage;
        public ImageSource BueffelImage
        {
            get
            {
                return this.bueffelImage;
            }
            set
            {
                RaisePropertyChanged(value, ref this.bueffelImage, nameof(BueffelImage));
            }
        }
    }
}
