/*
 * Bindable data with text, an object id and a row height, each setter passing the new value and
 * the field by reference to RaisePropertyChanged from DtoBase.
 */
using Bueffeln.Dtos;

namespace Bueffeln.Controls
{
    public class ObjectCellContent : DtoBase
    {
        string text;

        public string Text
        {
            get => text;
            set => RaisePropertyChanged(value, ref text);
        }

        string objectId;

        public string ObjectId
        {
            get => objectId;
            set => RaisePropertyChanged(value, ref objectId);
        }

        double rowHeight;

        public double RowHeight
        {
            get => rowHeight;
            set => RaisePropertyChanged(value, ref rowHeight);
        }
    }
}
