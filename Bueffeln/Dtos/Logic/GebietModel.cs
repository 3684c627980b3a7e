/*
 * Groups AlleLerngebieteModel entries under one obj_id and Bezeichnung, with a Xamarin.Forms
 * ImageSource icon; themen starts as an empty list.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace Bueffeln.Dtos.Logic
{
    public class GebietModel
    {
        public string obj_id { get; set; }
        public string Bezeichnung { get; set; }
        public ImageSource Icon { get; set; }

        public List<AlleLerngebieteModel> themen { get; set; } = new List<AlleLerngebieteModel>();
    }
}
