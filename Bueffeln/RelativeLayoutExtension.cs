/*
 * Builds a Y constraint that places one view directly under another in a RelativeLayout.
 */
using Xamarin.Forms;

namespace Bueffeln
{
    public static class RelativeLayoutExtension
    {
        /// <summary>
        /// A null parent pins the view to Y 0. Otherwise Y is the sibling's bottom plus spacing;
        /// for example, Y 20, Height 30 and spacing 5 give 55.
        /// </summary>
        public static Constraint GetYConstraintAfterView(this RelativeLayout layout, View parent, double spacing = 0)
        {
            if (parent is null)
            {
                return Constraint.Constant(0);
            }

            return Constraint.RelativeToView(parent, (p, sibling) => sibling.Y + sibling.Height + spacing);
        }
    }
}
