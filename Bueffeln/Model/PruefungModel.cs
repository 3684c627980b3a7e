/*
 * State for an exam run: the question keys and the selected one, a timer text with two width
 * values, a question counter, and the answered count as a number, a text and a percent. Each
 * property writes its field through RaisePropertyChanged from DtoBase with its own name. No value
 * is computed here, and this class does not keep the counts, widths and texts consistent with each
 * other.
 */
using System.Collections.ObjectModel;
using Bueffeln.Dtos;
using Bueffeln.Dtos.Database;

namespace Bueffeln.Model
{
    public class PruefungModel : DtoBase
    {
        /// <summary>
        /// Starts empty. The class does not check that SelectedFrageKey is a member of this list,
        /// and the key may stay null.
        /// </summary>
        ObservableCollection<Frage_Key> pruefungsfragen = new ObservableCollection<Frage_Key>();
        public ObservableCollection<Frage_Key> Pruefungsfragen
        {
            get
            {
                return pruefungsfragen;
            }
            set
            {
                RaisePropertyChanged(value, ref pruefungsfragen, "Pruefungsfragen");
            }
        }

        Frage_Key selectedFrageKey;

        public Frage_Key SelectedFrageKey
        {
            get
            {
                return selectedFrageKey;
            }
            set
            {
                RaisePropertyChanged(value, ref selectedFrageKey, "SelectedFrageKey");
            }
        }

        /// <summary>
        /// Declared before its backing field timer, which stands just below; member order in C#
        /// does not affect this.
        /// </summary>
        public string Timer
        {
            get
            {
                return timer;
            }
            set
            {
                RaisePropertyChanged(value, ref timer, "Timer");
            }
        }

        string timer;

        /// <summary>
        /// Plain double with no clamping. The class does not derive it from TimerWidth or from the
        /// timer text.
        /// </summary>
        double timerPercentWidth;

        public double TimerPercentWidth
        {
            get
            {
                return timerPercentWidth;
            }
            set
            {
                RaisePropertyChanged(value, ref timerPercentWidth, "TimerPercentWidth");
            }
        }

        double timerWidth;
        public double TimerWidth
        {
            get
            {
                return timerWidth;
            }
            set
            {
                RaisePropertyChanged(value, ref timerWidth, "TimerWidth");
            }
        }

        /// <summary>
        /// Stored as a string, so any counter formatting is done before assignment.
        /// </summary>
        string questionCounter;

        public string QuestionCounter
        {
            get
            {
                return questionCounter;
            }
            set
            {
                RaisePropertyChanged(value, ref questionCounter, "QuestionCounter");
            }
        }

        /// <summary>
        /// Held independently of AnzahlBeantworteteFragen and BeantworteteFragenProzent, so setting
        /// one of them leaves the others unchanged.
        /// </summary>
        double beantwortetWidth;

        public double BeantwortetWidth
        {
            get
            {
                return beantwortetWidth;
            }
            set
            {
                RaisePropertyChanged(value, ref beantwortetWidth, "BeantwortetWidth");
            }
        }

        int anzahlBeantworteteFragen;

        public int AnzahlBeantworteteFragen
        {
            get
            {
                return anzahlBeantworteteFragen;
            }
            set
            {
                RaisePropertyChanged(value, ref anzahlBeantworteteFragen, "AnzahlBeantworteteFragen");
            }
        }

        /// <summary>
        /// z.B. 4/10 (Fragen)
        /// </summary>
        public string beantworteteFragenText;
        public string BeantworteteFragenText
        {
            get
            {
                return beantworteteFragenText;
            }
            set
            {
                RaisePropertyChanged(value, ref beantworteteFragenText, "BeantworteteFragenText");
            }
        }

        /// <summary>
        /// No range is enforced. Whatever scale the assigning code uses is stored as given.
        /// </summary>
        double beantworteteFragenProzent;

        public double BeantworteteFragenProzent
        {
            get
            {
                return beantworteteFragenProzent;
            }
            set
            {
                RaisePropertyChanged(value, ref beantworteteFragenProzent, "BeantworteteFragenProzent");
            }
        }

    }
}
