/*
 * Builds one view per item of ItemsSource from ItemTemplate and binds each view to its item. Each
 * time ItemsSource is set to a non-null value, all children are removed and rebuilt. In vertical
 * mode views stack at full width. In horizontal mode views sit side by side and wrap to a new row.
 * IsHorizontal and ItemTemplate have no change callback, so a change to either only shows at the
 * next rebuild.
 */
namespace Bueffeln.Controls
{

	using System;
	using System.Collections;
	using Xamarin.Forms;

	public class RepeaterView : RelativeLayout
    {
		public RepeaterView():base()
		{
			IsHorizontal = false;
		}

		public bool IsHorizontal { get; set; }

		public static readonly BindableProperty ItemsSourceProperty =
			BindableProperty.Create(nameof(ItemsSource),
				typeof(System.Collections.IEnumerable),
				typeof(RepeaterView),
				null,
				BindingMode.OneWay,
				null, ItemsChanged);

		public System.Collections.IEnumerable ItemsSource
		{
			get => (System.Collections.IEnumerable)GetValue(ItemsSourceProperty);
			set => SetValue(ItemsSourceProperty, value);
		}

		public static readonly BindableProperty ItemTemplateProperty =
			 BindableProperty.Create(nameof(ItemTemplate),
				typeof(DataTemplate),
				typeof(RepeaterView),
				null);

		public DataTemplate ItemTemplate
		{
			get => (DataTemplate)GetValue(ItemTemplateProperty);
			set => SetValue(ItemTemplateProperty, value);
		}

		/// <summary>
		/// Setting ItemsSource to null returns early and leaves the existing children in place.
		/// ItemTemplate must be set before ItemsSource, since it is read here.
		/// </summary>
		static void ItemsChanged(BindableObject bindable, object oldValue, object newValue)
		{
			if (newValue == null)
				return;

			RepeaterView repeater = (RepeaterView)bindable;

			for(int i = repeater.Children.Count; i > 0; i--)
				repeater.Children.RemoveAt(i-1);

			var visualTemplate = repeater.ItemTemplate;
			View previousView = null;
			int pos = 0;
			foreach (var item in (IEnumerable)newValue)
			{
				pos++;
				var t = visualTemplate.CreateContent();
				// A template may yield a View or a ViewCell, and for a ViewCell its View is used.
				// Anything else throws.
				if (!(t is View) && !(t is ViewCell))
					throw new ArgumentException("Invalid visual object in Repeater");

				var visual = (t is View) ? t as View : ((ViewCell)t).View;
				visual.BindingContext = item;

				if (repeater.IsHorizontal)
				{
					if (previousView == null)
					{
						repeater.Children.Add(visual,
							xConstraint: Constraint.Constant(0),
							yConstraint: Constraint.Constant(0));
					}
					else
					{
						// Uses the previous view's width to estimate this one's. With repeater
						// width 300 and a sibling at X 200 of width 80, 200 + 160 exceeds 300, so
						// this view wraps to X 0.
						Constraint xConstraint = Constraint.RelativeToView(previousView,
							 (parent, sibling) =>
							 {
								 if (sibling.X + sibling.Width * 2 > repeater.Width)
									 return 0;
								 return sibling.X + sibling.Width;
							 });

						// Repeats the x constraint's overflow test. On a wrap, Y moves below the
						// sibling; otherwise it stays in the sibling's row, less its top margin.
						// When the source is an ICollection whose Count equals pos, HeightRequest
						// is set from the sibling's bottom and margin.
						Constraint yConstraint = Constraint.RelativeToView(previousView,
							 (parent, sibling) =>
							 {
								 if (sibling.X + sibling.Width * 2 > repeater.Width)
								 {
									 if (newValue is ICollection col && col.Count == pos) //last element
									 {
										 repeater.HeightRequest = sibling.Y + (sibling.Height + sibling.Margin.Bottom) * 2;
									 }
									 return sibling.Y + sibling.Height;
								 }

								 if (newValue is ICollection collection && collection.Count == pos) //last element
								 {
									 repeater.HeightRequest = sibling.Y + sibling.Height + sibling.Margin.Bottom;
								 }
								 return sibling.Y - sibling.Margin.Top;
							 });

						repeater.Children.Add(visual,
							xConstraint: xConstraint,
							yConstraint: yConstraint);
					}
				}
				else
				{
					// Places each view under the previous one via GetYConstraintAfterView and
					// stretches it to the repeater's width.
					repeater.Children.Add(visual,
						xConstraint: Constraint.Constant(0),
						yConstraint: RelativeLayoutExtension.GetYConstraintAfterView(repeater, previousView, 0.0),
						widthConstraint: Constraint.RelativeToView(repeater, (parent, sibling) =>
						{
							return sibling.Width;
						}));
				}

				previousView = visual;
			}

		}
    }
}
