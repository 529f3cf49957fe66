/*
 * Keeps a multi digital readout tile in step with a DigitalReadoutWidget. Every path that changes
 * the widget's links or alignment ends in CreateDigitalReadouts, which asks the view for one
 * readout control per link, pairs those controls by index with the model's readout models, and
 * then refreshes the list of links offered for adding. The tile's drag, remove and add commands
 * edit the widget's link collection rather than the view, and that collection's change event then
 * rebuilds the tile. The CollectionChanged subscription is shared state: it moves when the widget
 * or its collection is replaced, and it is dropped when the view is disposed.
 */
namespace FENLAVIK.UI.Controllers.Widgets.MultiDro
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using FENLAVIK.Models.Data.DataLink;
    using FENLAVIK.UI.Model.Main;
    using FENLAVIK.UI.Model.Widgets.MultiDro;
    using FENLAVIK.UI.Views.Widgets.MultiDro;
    using FENLAVIK.Util.ComponentModel;
    using FENLAVIK.Xml.Model.Layout.V2.Widgets;

    /// <summary>
    /// Keeps a multi digital readout tile in step with its widget: one readout view, model and
    /// <see cref="DigitalReadoutController"/> per data link, all rebuilt whenever the widget's
    /// links or alignment change. The tile's add, remove, reorder and alignment commands edit the
    /// widget.
    /// </summary>
    public class MultiDroController : WidgetController<IMultiDroControl, IMultiDroWidgetModel, DigitalReadoutWidget>
    {
        private readonly IApplicationModel applicationModel;

        public MultiDroController(IMultiDroControl view, MultiDroWidgetModel model, DigitalReadoutWidget widget) :
            base(view, model)
        {
            // Can be null, so every use of it below is guarded.
            applicationModel = model.ApplicationModel;

            View.AlignmentChanged += OnViewAlignmentChanged;
            View.DragDropDataLink += OnViewDragDropDataLink;
            View.RemoveDataLink += OnViewRemoveDataLink;
            View.AddDataLinkSelected += OnViewAddDataLinkSelected;
            // The links offered for adding follow the loaded definition.
            if (applicationModel != null)
            {
                applicationModel.PropertyChanged += OnApplicationModelPropertyChanged;
            }

            // Assigned last, so the subscriptions above are already in place when the widget is
            // shown.
            Model.Widget = widget;
        }

        protected override void OnWidgetDisplay(DigitalReadoutWidget newWidget)
        {
            // The widget stores the alignment as an int, so it is cast to the view's enum here and
            // cast back in OnViewAlignmentChanged.
            View.Alignment = (Alignment)newWidget.Alignment;
            if (newWidget.DataLinks != null)
            {
                // Adding, removing or moving a link then rebuilds the readouts. The matching
                // unsubscribe happens in OnWidgetClear, when DataLinks is replaced, and when the
                // view is disposed.
                newWidget.DataLinks.CollectionChanged += OnWidgetDataLinksChanged;
            }
            CreateDigitalReadouts();
        }

        protected override void OnWidgetClear(DigitalReadoutWidget oldWidget)
        {
            if (oldWidget.DataLinks != null)
            {
                oldWidget.DataLinks.CollectionChanged -= OnWidgetDataLinksChanged;
            }
            // Asking for zero controls empties the tile.
            View.CreateDigitalReadoutControls(0);
        }

        protected override void OnWidgetPropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            base.OnWidgetPropertyChanged(sender, e);

            if (e.PropertyName.Equals(nameof(DigitalReadoutWidget.Alignment)))
            {
                View.Alignment = (Alignment)Model.Widget.Alignment;
                CreateDigitalReadouts();
            }
            else if (e.PropertyName.Equals(nameof(DigitalReadoutWidget.DataLinks)))
            {
                // When the whole collection is replaced, the old one is unhooked so that its later
                // changes no longer rebuild this tile, and the new one is hooked.
                var oldLinks = e.OldValue as System.Collections.ObjectModel.ObservableCollection<Xml.Model.Layout.V2.Widgets.DataChannel.DataLink>;
                if (oldLinks != null)
                {
                    oldLinks.CollectionChanged -= OnWidgetDataLinksChanged;
                }
                if (Model.Widget.DataLinks != null)
                {
                    Model.Widget.DataLinks.CollectionChanged += OnWidgetDataLinksChanged;
                }
                CreateDigitalReadouts();
            }
        }

        protected override void OnViewDisposed(object sender, EventArgs e)
        {
            base.OnViewDisposed(sender, e);

            View.AlignmentChanged -= OnViewAlignmentChanged;
            View.DragDropDataLink -= OnViewDragDropDataLink;
            View.RemoveDataLink -= OnViewRemoveDataLink;
            View.AddDataLinkSelected -= OnViewAddDataLinkSelected;
            if (applicationModel != null)
            {
                applicationModel.PropertyChanged -= OnApplicationModelPropertyChanged;
            }
            // The widget or its links may be null by now.
            if (Model.Widget?.DataLinks != null)
            {
                Model.Widget.DataLinks.CollectionChanged -= OnWidgetDataLinksChanged;
            }
        }

        /// <summary>
        /// Old readouts are disposed by the view, and their controllers dispose their models.
        /// </summary>
        private void CreateDigitalReadouts()
        {
            DigitalReadoutWidget widget = Model.Widget;
            // With no widget or no links the count is 0, and the view is left empty.
            int count = widget?.DataLinks?.Count ?? 0;

            IDigitalReadoutControl[] views = View.CreateDigitalReadoutControls(count);
            if (widget != null)
            {
                List<IDigitalReadoutModel> models = Model.GetDigitalReadoutModels();
                // Pairs views and models by index up to the shorter list. For example, 3 views and
                // 2 models give two controllers, and the third view gets none.
                for (int i = 0; i < Math.Min(views.Length, models.Count); i++)
                {
                    new DigitalReadoutController(views[i], models[i], widget);
                }
            }

            // The links on the tile have changed, so the offer list is refreshed as well.
            UpdateAvailableDataLinks();
        }

        /// <summary>
        /// Links already on the tile are not offered again.
        /// </summary>
        private void UpdateAvailableDataLinks()
        {
            DigitalReadoutWidget widget = Model.Widget;
            // If the model lists links A, B and C and the widget holds B, only A and C are
            // offered. With no widget or no links, every link is offered.
            View.SetAvailableDataLinks(Model.GetDataLinkModels()
                .Where(dataLink => widget?.DataLinks == null || !widget.DataLinks.Any(link => link.Id == dataLink.Id))
                .ToList());
        }

        private void OnWidgetDataLinksChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            CreateDigitalReadouts();
        }

        private void OnApplicationModelPropertyChanged(object sender, PropertyValueChangedEventArgs e)
        {
            if (e.PropertyName.Equals(nameof(IApplicationModel.DeviceDataModel)))
            {
                UpdateAvailableDataLinks();
            }
        }

        /// <summary>
        /// Writes only when the value differs, so a view report of the alignment the widget already
        /// has causes no rebuild.
        /// </summary>
        private void OnViewAlignmentChanged(object sender, EventArgs e)
        {
            // Setting the widget raises its property change, which rebuilds the readouts.
            if (Model.Widget != null && Model.Widget.Alignment != (int)View.Alignment)
            {
                Model.Widget.Alignment = (int)View.Alignment;
            }
        }

        /// <summary>
        /// Item1 is the source index and Item2 the target index. Both must be in range and must
        /// differ. For example, Move(0, 2) on [A, B, C] gives [B, C, A]. The move raises
        /// CollectionChanged, which rebuilds the readouts.
        /// </summary>
        private void OnViewDragDropDataLink(object sender, Tuple<int, int> e)
        {
            var dataLinks = Model.Widget?.DataLinks;
            if (dataLinks != null && e.Item1 >= 0 && e.Item2 >= 0 && e.Item1 < dataLinks.Count && e.Item2 < dataLinks.Count && e.Item1 != e.Item2)
            {
                dataLinks.Move(e.Item1, e.Item2);
            }
        }

        private void OnViewRemoveDataLink(object sender, int index)
        {
            var dataLinks = Model.Widget?.DataLinks;
            // An out-of-range index is ignored. A removal rebuilds the tile through the collection
            // event.
            if (dataLinks != null && index >= 0 && index < dataLinks.Count)
            {
                dataLinks.RemoveAt(index);
            }
        }

        private void OnViewAddDataLinkSelected(object sender, DataLinkModel dataLink)
        {
            if (Model.Widget != null && dataLink != null)
            {
                // The link is added by its id through the model. The add is ignored when there is
                // no widget or nothing is selected.
                Model.AddDataLink(dataLink.Id);
            }
        }
    }
}
