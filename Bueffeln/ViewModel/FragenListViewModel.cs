/*
 * Fills the model's question list from the query service at construction; SetList is virtual, so a
 * subclass can change how the list is obtained.
 */
namespace Bueffeln.ViewModel
{
    public class FragenListViewModel
    {
        public FragenListViewModel()
        {
            this.Model = new Bueffeln.Model.FragenListModel();
            SetList();
        }

        public Bueffeln.Model.FragenListModel Model { get; private set; }



        public virtual void SetList()
        {
            this.Model.FragenList = BueffelnHelper.GetService<IQueryAccess>(true).GetFragenListItems();
        }
    }
}
