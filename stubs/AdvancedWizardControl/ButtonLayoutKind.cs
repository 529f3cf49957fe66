// Stand-in for the AdvancedWizardControl library (not served by NuGet here): how the wizard places its buttons.
namespace AdvancedWizardControl.Enums
{
    public enum ButtonLayoutKind
    {
        /// <summary>Help on the left; Back, Next, Finish and Cancel on the right.</summary>
        Default,
    }
}
