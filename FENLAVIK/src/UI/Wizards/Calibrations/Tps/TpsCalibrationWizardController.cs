/*
 * Runs a two-page throttle position calibration wizard. Next on page 0 captures the raw sensor
 * value as closed, and Next on page 1 captures it as wide open. Finish refuses to run unless the
 * device is connected. Otherwise it writes both captures to the ends of the table, interpolates
 * between them and stores the table. OnWizardLoad subscribes to live value changes to update the
 * view, and OnWizardClosing removes those subscriptions.
 */
using FENLAVIK.Comms;
using FENLAVIK.Models.Data.DataLink;
using FENLAVIK.Models.Data.Table;
using FENLAVIK.Models.MeasurementUnits;
using FENLAVIK.UI.Model.Main;
using FENLAVIK.UI.Providers;
using FENLAVIK.Util.ComponentModel;
using FENLAVIK.Util.Log;
using System;

namespace FENLAVIK.UI.Wizards.Calibrations.Tps {
	public class TpsCalibrationWizardController : ITpsCalibrationWizardController {
		private static ILogger Logger = LogRepository.Instance["Core"];

		public ITpsCalibrationWizardView View { get; private set; }
		public DataProvider MeasurementUnitDataProvider { get; private set; }

		private IApplicationModel ApplicationModel { get; set; }
		private DataLinkModel TpsRaw { get; set; }
		private DataLinkModel Tps { get; set; }
		private TableModel TpsHrt { get; set; }
		private float WizardPageIndex { get; set; }
		/// <summary>
		/// -1 marks a position that was never captured. Store logs it but still writes the value.
		/// </summary>
		private float TpsClosed { get; set; } = -1;
		private float TpsWot { get; set; } = -1;

		public TpsCalibrationWizardController(ITpsCalibrationWizardView tpsCalibrationView,
			IApplicationModel applicationModel,
			DataLinkModel tpsRaw,
			DataLinkModel tps,
			TableModel tpsHrt) {
			this.ApplicationModel = applicationModel;
			this.TpsRaw = tpsRaw;
			this.Tps = tps;
			this.TpsHrt = tpsHrt;

			this.View = tpsCalibrationView;
			this.MeasurementUnitDataProvider = new DataProvider(new Volt());
		}

		public void Store() {
			if (TpsClosed == -1) {
				Logger.LogVerbose("{0}:{1}: TPS Raw Value incorrect for Closed [{2}]",
					nameof(TpsCalibrationWizardController), nameof(Store), TpsClosed);
			}

			if (TpsWot == -1) {
				Logger.LogVerbose("{0}:{1}: TPS Raw Value incorrect for Wot [{2}]",
					nameof(TpsCalibrationWizardController), nameof(Store), TpsWot);
			}

			// The smaller raw value always goes to index 0. For closed 0.5 and WOT 4.5, the inputs
			// are 0.5..4.5 and the outputs 0..100. For a falling sensor, with closed 4.2 and WOT
			// 0.6, the inputs are 0.6..4.2 and the outputs 100..0.
			if (TpsClosed < TpsWot) {
				TpsHrt.Input0[0] = TpsClosed;
				TpsHrt.Input0[15] = TpsWot;

				TpsHrt.Output[0] = 0;
				TpsHrt.Output[15] = 100;

			} else {

				TpsHrt.Input0[0] = TpsWot;
				TpsHrt.Input0[15] = TpsClosed;

				TpsHrt.Output[0] = 100;
				TpsHrt.Output[15] = 0;
			}

			TpsHrt.LinearInterpolateInput0(0, 15);
			TpsHrt.InterpolateRow(0, 0, 15);

			TpsHrt.Store();
		}

		public void OnWizardLoad(object sender, EventArgs e) {
			View.TpsRawValueLabel = MeasurementUnitDataProvider.GetLabel(TpsRaw.Value);

			// The cast truncates toward zero before clamping to the 0–100 progress range: 101.7
			// gives 100, and -0.4 gives 0.
			int value = (int) this.Tps.Value;
			if (value < 0) {
				View.TpsProgress = 0;
			} else if (value > 100) {
				View.TpsProgress = 100;
			} else {
				View.TpsProgress = value;
			}

			View.TpsValueLabel = this.Tps.Value.ToString("F");

			// These subscriptions are removed in OnWizardClosing.
			TpsRaw.PropertyChanged += TpsRaw_PropertyChanged;
			this.Tps.PropertyChanged += Tps_PropertyChanged;
		}

		private void Tps_PropertyChanged(object sender, PropertyValueChangedEventArgs e) {
			if (e.PropertyName.Equals("Value")) {
				Logger.LogInfo("{0}:{1}: TPS Value changed [{2}]",
					nameof(TpsCalibrationWizardController), nameof(Tps_PropertyChanged), this.Tps.Value);

				int value = (int) this.Tps.Value;
				if (value < 0) {
					View.TpsProgress = 0;
				} else if (value > 100) {
					View.TpsProgress = 100;
				} else {
					View.TpsProgress = value;
				}

				View.TpsValueLabel = this.Tps.Value.ToString("F");
			}
		}

		private void TpsRaw_PropertyChanged(object sender, PropertyValueChangedEventArgs e) {
			if (e.PropertyName.Equals("Value")) {
				Logger.LogVerbose("{0}:{1}: TPS Raw Value changed [{2}]",
					nameof(TpsCalibrationWizardController), nameof(TpsRaw_PropertyChanged), TpsRaw.Value);

				// The raw progress gets a plain cast with no clamping.
				View.TpsRawProgress = (int) TpsRaw.Value;
				View.TpsRawValueLabel = MeasurementUnitDataProvider.GetLabel(TpsRaw.Value);
			}
		}

		public void OnWizardClosed(object sender, EventArgs e) {
		}

		public void OnWizardClosing(object sender, EventArgs e) {
			TpsRaw.PropertyChanged -= TpsRaw_PropertyChanged;
			this.Tps.PropertyChanged -= Tps_PropertyChanged;
		}

		public void OnWizardNext(object sender, EventArgs e) {
			// Back decrements the index, so returning to a page and pressing Next again overwrites
			// that page's capture.
			if (WizardPageIndex == 0) {
				TpsClosed = TpsRaw.Value;

			} else if (WizardPageIndex == 1) {
				TpsWot = TpsRaw.Value;
			}

			WizardPageIndex++;
		}

		public void OnWizardFinish(object sender, EventArgs e) {
			// When the device is not connected the wizard stays open and nothing is stored.
			if (ApplicationModel.DeviceStatus.DeviceCommsStatus != DeviceCommsStatus.CONNECTED) {
				View.ShowMessage("Device is not connected", "Error");
				return;
			}

			Store();
			View.CloseView();
		}

		public void OnWizardBack(object sender, EventArgs e) {
			WizardPageIndex--;
		}

		public void OnWizardCancel(object sender, EventArgs e) {
			View.CloseView();
		}

		public void OnWizardHelp(object sender, EventArgs e) {
			View.ShowMessage(Strings.CalibrationWizardHelp, "Help");
		}
	}
}
