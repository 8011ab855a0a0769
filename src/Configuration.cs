using System;

namespace RENSAREN.VALMELOR.LookingGlass {

    /// <summary>
    /// Configuration bootstrap for the looking glass framework.
    /// </summary>
    public static class Configuration {
        public static bool Validate { get; set; } = true;

        /// <summary>
        /// Default emulation identifier used when none has been chosen.
        /// </summary>
        public const String DEFAULT_EMULATION = "SE28";

        public static String Emulation { get; set; } = DEFAULT_EMULATION;
    }
}
