/*
 * Keeps a histogram channel view in step with its channel model. The constructor copies the
 * model's points and display settings into the view, then subscribes to model property events and
 * to the data collection; disposing the view removes those subscriptions. ViewPoints is a local
 * list of the data items that is patched on each collection change and rebound to the view as a
 * new array, followed by a forced redraw. A DataModel swap takes two events: the old collection is
 * unhooked while the property is changing, and the new one is hooked and reloaded after it has
 * changed.
 */
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.UI.Model.Widgets.Histograms;
using FENLAVIK.UI.Views.Widgets.Histograms;
using FENLAVIK.Util.ComponentModel;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace FENLAVIK.UI.Controllers.Widgets.Histograms
{
    class V2HistogramChannelController
    {
        public IV2HistogramChannelView View { get; set; }
		public IV2HistogramChannelModel Model { get; set; }

		protected List<DataLinkModelValue> ViewPoints { get; set; }

		public V2HistogramChannelController(IV2HistogramChannelView view, IV2HistogramChannelModel model)
		{
			View = view;
			Model = model;

			// The view is filled before the model handlers are attached.
			InitializeView();
			InitializeModel();

			view.Disposed += View_Disposed;
		}

		private void InitializeView()
		{
			ViewPoints = new List<DataLinkModelValue>();
			ViewPoints.AddRange(Model.DataModel.Items);

			View.BindPoints( ViewPoints.ToArray() );
			View.SetVisible( Model.IsVisible );
			View.SetColor( Model.Color );
			View.SetMinimum( Model.Minimum );
			View.SetMaximum(Model.Maximum );
			View.SetTitle(Model.Title);
		}

		private void DisposeView()
		{
		}

		private void InitializeModel()
		{
			Model.PropertyChanged += Model_PropertyChanged;
			Model.PropertyChanging += Model_PropertyChanging;

			if (Model.DataModel != null)
			{
				Model.DataModel.CollectionChanged += DataModel_CollectionChanged;
			}
		}
		private void DisposeModel()
		{
			if (Model.DataModel != null)
			{
				Model.DataModel.CollectionChanged -= DataModel_CollectionChanged;
			}

			Model.PropertyChanged -= Model_PropertyChanged;
			Model.PropertyChanging -= Model_PropertyChanging;
		}

		private void Model_PropertyChanging(object sender, PropertyValueChangingEventArgs e)
		{
			if (e.PropertyName == "DataModel")
			{
				// DataModel still refers to the outgoing collection at this point, so the handler
				// is detached before that collection is replaced.
				IV2HistogramChannelModel model = (IV2HistogramChannelModel)sender;

				if (model.DataModel != null)
				{
					model.DataModel.CollectionChanged -= DataModel_CollectionChanged;
				}
			}
		}

		/// <summary>
		/// For DataModel the handler moves to the new collection and ViewPoints is reloaded from
		/// it.
		/// </summary>
		private void Model_PropertyChanged(object sender, PropertyValueChangedEventArgs e)
		{
			if (e.PropertyName == "DataModel")
			{
				IV2HistogramChannelModel model = (IV2HistogramChannelModel)sender;

				// Cleared even when the new DataModel is null, so the view is rebound with no
				// points.
				ViewPoints.Clear();
				if (model.DataModel != null)
				{
					model.DataModel.CollectionChanged += DataModel_CollectionChanged;
					ViewPoints.AddRange(model.DataModel.Items);
				}
				View.BindPoints(ViewPoints.ToArray());
				View.InvalidateView(true);
			}
			else if (e.PropertyName == "IsVisible")
			{
				View.SetVisible( Model.IsVisible );
			}
			else if (e.PropertyName == "Color")
			{
				View.SetColor(Model.Color);
			}
			else if (e.PropertyName == "Minimum")
			{
				View.SetMinimum(Model.Minimum);
			}
			else if (e.PropertyName == "Maximum")
			{
				View.SetMaximum(Model.Maximum);
			}
			else if (e.PropertyName == "Title")
			{
				View.SetTitle(Model.Title);
			}
		}

		protected virtual void DataModel_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.Action == NotifyCollectionChangedAction.Add)
			{
				// Added items go to the end of ViewPoints whatever e.NewStartingIndex says; adding
				// 2 items, for example, grows the list by 2 at its tail.
				DataLinkModelValue[] items = new DataLinkModelValue[e.NewItems.Count];
				e.NewItems.CopyTo(items, 0);
				ViewPoints.AddRange(items);
			}
			else if (e.Action == NotifyCollectionChangedAction.Remove)
			{
				DataLinkModelValue[] items = new DataLinkModelValue[e.OldItems.Count];
				e.OldItems.CopyTo(items, 0);

				foreach (var point in items)
				{
					// List.Remove drops only the first equal entry, so a point held twice loses
					// one copy per removed item.
					ViewPoints.Remove(point);
				}
			}
			else if (e.Action == NotifyCollectionChangedAction.Reset)
			{
				ViewPoints.Clear();
			}

			// ToArray hands the view a snapshot, so later edits to ViewPoints reach it only
			// through another BindPoints call.
			View.BindPoints(ViewPoints.ToArray());
			View.InvalidateView(true);
		}

		protected virtual void View_Disposed(object sender, EventArgs e)
		{
			DisposeView();
			DisposeModel();
		}
	}
}
