/*
 * Compares a firmware image's identity against the connected device's identity and returns a
 * status with a readable explanation. The checks run in a fixed order and the first mismatch
 * decides the result, so only one problem is ever reported.
 */
using FENLAVIK.Models;
using System;

namespace FENLAVIK.UI.Model.Tools
{
    public class FirmwareUpdateCompatibilityReport
    {
        /// <summary>
        /// These are Flags values, but GetCompatibilityReport assigns exactly one of them, never a
        /// combination.
        /// </summary>
        [Flags]
        public enum CompatibilityStatus
        {
            SUCCESS = 0b0000,
            FAIL = 0b0001,
            FAIL_NO_ECU = 0b0010,
            WARNING = 0b0100,
            WARNING_EXPERT_MODE = 0b1000
        }
        public FirmwareUpdateCompatibilityReport.CompatibilityStatus Status { get; private set; }

        public string Report { get; private set; }

        public FirmwareUpdateCompatibilityReport(FirmwareUpdateCompatibilityReport.CompatibilityStatus status, String report)
        {
            this.Report = report;
            this.Status = status;
        }
        public bool isSuccessful()
        {
            // Only an exact SUCCESS counts; any warning, including an expert-mode warning, is not
            // successful.
            return this.Status == CompatibilityStatus.SUCCESS; 
        }


        public static FirmwareUpdateCompatibilityReport GetCompatibilityReport(DeviceDataInformationModel fwImage, DeviceDataInformationModel current, bool fwUpdateIgnoreCheck)
        {
            string report = "";
            CompatibilityStatus status = CompatibilityStatus.SUCCESS;

            // A missing device is checked before a missing image, so with neither present the
            // result is FAIL_NO_ECU.
            if (current == null)
            {
                report = "No device information available";
                status = CompatibilityStatus.FAIL_NO_ECU;
            }
            else if (fwImage == null)
            {
                report = "No firmware update file selected";
                status = CompatibilityStatus.FAIL;
            }
            else if (!fwImage.ProductName.Equals(current.ProductName))
            {
                report = "Product name " + fwImage.ProductName + " is different than " + current.ProductName;
                // With the ignore-check flag set, a product or model mismatch is downgraded from
                // FAIL to WARNING_EXPERT_MODE.
                status = fwUpdateIgnoreCheck ? CompatibilityStatus.WARNING_EXPERT_MODE : CompatibilityStatus.FAIL;
            }
            else if (!fwImage.ModelName.Equals(current.ModelName))
            {
                report = "Model name " + fwImage.ModelName + " is different than " + current.ModelName;
                status = fwUpdateIgnoreCheck ? CompatibilityStatus.WARNING_EXPERT_MODE : CompatibilityStatus.FAIL;
            }
            else if (!fwImage.Version.Equals(current.Version))
            {
                report = "DEF version " + fwImage.Version + " is different than " + current.Version;
                // A version mismatch is a warning whether or not the flag is set.
                status = CompatibilityStatus.WARNING;
            }
            else if (fwImage.FWVersion.Equals(current.FWVersion))
            {
                // Identical firmware versions keep SUCCESS and only add an informational message.
                // When every checked field matches except FWVersion, the result is SUCCESS with an
                // empty report.
                report = "The firmware version you're running is the same as the one in the update file.";
            }
            return new FirmwareUpdateCompatibilityReport(status, report);
        }



    }
}
