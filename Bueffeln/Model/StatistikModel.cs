/*
 * Data for a circle diagram and a bar diagram: the circle parts, the bar x-axis values, the y-axis
 * maximum and step count, the visibility of both diagrams, and left and right bar buttons. Each
 * setter passes value, field and name to RaisePropertyChanged from DtoBase. The class computes
 * none of these values.
 */
using System.Collections.ObjectModel;
using Bueffeln.Controls;
using Bueffeln.Dtos;

namespace Bueffeln.Model
{
    public class StatistikModel:DtoBase
    {
        /// <summary>
        /// Has no initializer, so CircleDiagramParts is null until assigned, unlike XAxisValues,
        /// which starts empty.
        /// </summary>
        ObservableCollection<CircleDiagramPart> circleDiagramParts;

        public ObservableCollection<CircleDiagramPart> CircleDiagramParts
        {
            get
            {
                return circleDiagramParts;
            }
            set
            {
                RaisePropertyChanged(value, ref circleDiagramParts, "CircleDiagramParts");
            }
        }

        /// <summary>
        /// Starts empty. Items added in place change the collection without passing through the
        /// setter.
        /// </summary>
        ObservableCollection<BarDiagramData> xAxisValues = new ObservableCollection<BarDiagramData>();

        public ObservableCollection<BarDiagramData> XAxisValues
        {
            get
            {
                return xAxisValues;
            }
            set
            {
                RaisePropertyChanged(value, ref xAxisValues, "XAxisValues");
            }
        }

        /// <summary>
        /// YAxisMaxValue and YAxisSteps are independent ints. The class does not tie the maximum to
        /// the step count, and a step count of 0 is stored like any other value.
        /// </summary>
        int yAxisMaxValue;
        public int YAxisMaxValue
        {
            get
            {
                return yAxisMaxValue;
            }
            set
            {
                RaisePropertyChanged(value, ref yAxisMaxValue, "YAxisMaxValue");
            }
        }

        int yAxisSteps;

        public int YAxisSteps
        {
            get
            {
                return yAxisSteps;
            }
            set
            {
                RaisePropertyChanged(value, ref yAxisSteps, "YAxisSteps");
            }
        }

        /// <summary>
        /// Both button flags start false, and nothing here derives them from the number of
        /// XAxisValues.
        /// </summary>
        bool barLeftButtonVisible;
        public bool BarLeftButtonVisible
        {
            get
            {
                return barLeftButtonVisible;
            }
            set
            {
                RaisePropertyChanged(value, ref barLeftButtonVisible, "BarLeftButtonVisible");
            }
        }

        bool barRightButtonVisible;

        public bool BarRightButtonVisible
        {
            get
            {
                return barRightButtonVisible;
            }
            set
            {
                RaisePropertyChanged(value, ref barRightButtonVisible, "BarRightButtonVisible");
            }
        }

        /// <summary>
        /// The two diagram flags are not exclusive, so both or neither may be true.
        /// </summary>
        bool circleDiagramIsVisible;

        public bool CircleDiagramIsVisible
        {
            get
            {
                return circleDiagramIsVisible;
            }
            set
            {
                RaisePropertyChanged(value, ref circleDiagramIsVisible, "CircleDiagramIsVisible");
            }
        }

        bool barDiagramIsVisible;

        public bool BarDiagramIsVisible
        {
            get
            {
                return barDiagramIsVisible;
            }
            set
            {
                RaisePropertyChanged(value, ref barDiagramIsVisible, "BarDiagramIsVisible");
            }
        }

    }
}
