namespace DynamoCoreExtensionsTeltaLia
{
    /// <summary>
    /// Conversions between Revit internal units and Dynamo units.
    /// </summary>
    public static class Converter
    {
        #region constants
        /// <summary>
        /// Dynamo length units (metres) in one Revit internal length unit (foot).
        /// </summary>
        private const double FeetToMetres = 0.3048;

        /// <summary>
        /// Revit's curve-join tolerance in Revit internal units (feet), of the order of its short-curve tolerance.
        /// </summary>
        public const double RevitJoinTolerance = 1.0 / 256.0;
        #endregion

        #region methods
        /// <summary>
        /// A Revit internal length (feet) in Dynamo units (metres).
        /// </summary>
        public static double FromRevit(this double value)
        {
            return value * FeetToMetres;
        }
        #endregion
    }
}
