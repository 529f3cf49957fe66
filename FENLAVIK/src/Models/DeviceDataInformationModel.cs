/*
 * Describes a device or a calibration by product name, model name, DEF version and firmware
 * version, and compares two such descriptions. IsCompatibleWithCalibration appends each mismatch
 * to a report string owned by the caller. It fails only on a product mismatch, and not even then
 * when the expert-mode ignore flag is set. IsBaseModelFor is stricter: product and version must
 * match, and the model must match or be generic. Comparisons ignore case, except the substring
 * test in IsGen3.
 */
using System;
using FENLAVIK.Models.App;

namespace FENLAVIK.Models
{
    public class DeviceDataInformationModel
    {
        public string ProductName { get; set; }
        public string ModelName { get; set; }
        public string Version { get; set; }
        public string FWVersion { get; set; }

        /// <summary>
        /// Nome da Def generica
        /// </summary>
        private readonly string GENERIC_MODEL_NAME = "GENERIC";
        public readonly string NODIZ_STM_PRODUCT_NAME = "ME Ignition X B";
        private readonly string GEN3_PRODUCT_NAME = "V3";

        public DeviceDataInformationModel()
        {

        }

        public DeviceDataInformationModel(string product, string model, string version, string fwVersion)
        {
            this.ProductName = product;
            this.ModelName = model;
            this.Version = version;
            this.FWVersion = fwVersion;
        }

        /// <summary>
        /// Checks product, then model, then version, and adds one bullet line per mismatch, always
        /// with the calibration value first: products "A" (calibration) and "B" (this device) add
        /// "• Product: A / B". All three properties of both objects must be non-null, because
        /// Equals is called on them.
        /// </summary>
        public bool IsCompatibleWithCalibration(DeviceDataInformationModel calibrationInformation, ref string reportString)
        {

            //Product check
            if (!ProductName.Equals(calibrationInformation.ProductName, StringComparison.OrdinalIgnoreCase))
            {
                // With the expert-mode ignore flag set, a product mismatch adds a warning header
                // and the checks go on. Without it, the method returns false at once and the model
                // and version are never checked.
                if (ExpertModeModel.GetInstance().LoadCalibrationIgnore)
                {
                    reportString += "Expert Mode: Warning!\n\n• Product: " + calibrationInformation.ProductName + " / " + this.ProductName + "\n";
                }
                else
                {
                    reportString += "• Product: " + calibrationInformation.ProductName + " / " + this.ProductName + "\n";
                    return false;
                }
            }

            //Model check
            if (!ModelName.Equals(calibrationInformation.ModelName, StringComparison.OrdinalIgnoreCase))
            {
                reportString += "• Model: " + calibrationInformation.ModelName + " / " + this.ModelName + "\n";
            }

            //Version check
            if (!Version.Equals(calibrationInformation.Version, StringComparison.OrdinalIgnoreCase))
            {
                reportString += "• DEF: " + calibrationInformation.Version + " / " + this.Version + "\n";
            }

            return true;
        }

        public bool IsGeneric()
        {
            // Any casing of "GENERIC" counts, such as "Generic".
            return this.ModelName.Equals(this.GENERIC_MODEL_NAME, StringComparison.OrdinalIgnoreCase);
        }

        public bool IsNodizSTM()
        {
            return this.ProductName.Equals(NODIZ_STM_PRODUCT_NAME, StringComparison.OrdinalIgnoreCase);
        }

        public bool IsGen3()
        {
            // Contains is an ordinal, case-sensitive substring test, so "ABC V3 X" matches and
            // "v3" does not.
            return this.ProductName.Contains(GEN3_PRODUCT_NAME);
        }
        /// <summary>
        /// Example with acceptGeneric true: a base of product P, version 1 and model GENERIC
        /// matches a target of P, 1 and model M. The same base fails against version 2, and also
        /// fails when acceptGeneric is false unless the target model is GENERIC too.
        /// </summary>
        public bool IsBaseModelFor(DeviceDataInformationModel targetInfo, bool acceptGeneric)
        {
            //Product check
            if (!ProductName.Equals(targetInfo.ProductName, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            //Version check
            if (!Version.Equals(targetInfo.Version, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            //Model check - base model can be generic or its model
            if (acceptGeneric && IsGeneric())
            {
                return true;
            }
            else if (ModelName.Equals(targetInfo.ModelName, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public override string ToString()
        {
            return "Product: " + this.ProductName + Environment.NewLine +
                   "Model: " + this.ModelName + Environment.NewLine +
                   "DEF Version: " + this.Version;
        }
    }
}
