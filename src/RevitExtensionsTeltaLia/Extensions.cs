using Autodesk.Revit.DB;

namespace RevitExtensionsTeltaLia
{
    public static class Extensions
    {
        /// <summary>
        /// The driving curve of the instance's swept profile; throws InapplicableDataException when it has none.
        /// </summary>
        public static Curve GetDrivingCurveFromFamilyInst(FamilyInstance familyInstance)
        {
            return familyInstance.GetSweptProfile().GetDrivingCurve();
        }
    }
}
