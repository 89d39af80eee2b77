/*
 * Converts part kinds between the PartKinds enum, fixed lowercase text and localized display text,
 * and wraps one kind in an instance. The static constructor registers gLocalize with Localizer,
 * and gLocalize fills the localized strings from the canonical ones. Until it runs, those strings
 * are null.
 */
using Briritor.Data;

namespace Devices
{
    public class PartKind
    {
        private const string csKindAction = "actuator";
        private const string csKindSensor = "sensor";
        private const string csKindModule = "module";
        private static string fsKindLocalizedAction;
        private static string fsKindLocalizedSensor;
        private static string fsKindLocalizedModule;

        /// <summary>
        /// Set only by the constructor, so an instance's kind never changes.
        /// </summary>
        private PartKinds fePartKind;

        public PartKinds pePartKind
        {
            get => fePartKind;
        }

        public PartKind(PartKinds eKind) => fePartKind = eKind;

        /// <summary>
        /// Runs once, when the type is first used; the localized fields are filled only when
        /// gLocalize itself runs.
        /// </summary>
        static PartKind() => Localizer.gRegister(new Localizer.EventLocalizerMethod(gLocalize), default(LocalizePriority));

        public static string gsKindToText(PartKinds eKind)
        {
            // Any value other than the three named kinds, such as pkUnknown, maps to "?".
            if (eKind == PartKinds.pkSensor)
                return csKindSensor;
            else if (eKind == PartKinds.pkAction)
                return csKindAction;
            else if (eKind == PartKinds.pkModule)
                return csKindModule;
            else
                return "?";
        }

        public static string gsKindToLocalizedText(PartKinds eKind)
        {
            if (eKind == PartKinds.pkSensor)
                return fsKindLocalizedSensor ;
            else if (eKind == PartKinds.pkAction)
                return fsKindLocalizedAction ;
            else if (eKind == PartKinds.pkModule)
                return fsKindLocalizedModule ;
            else
                return "?";
        }

        public static PartKinds geTextToKind(string s)
        {
            // Matching is exact and case-sensitive, so "Sensor", null or the "?" from gsKindToText
            // all yield pkUnknown.
            if (s == csKindAction)
                return PartKinds.pkAction ;
            else if (s == csKindSensor)
                return PartKinds.pkSensor ;
            else if (s == csKindModule)
                return PartKinds.pkModule ;
            else
                return PartKinds.pkUnknown ;
        }

        public static void gLocalize()
        {
            fsKindLocalizedAction = Localizer.gsText(1001, 101, csKindAction);
            fsKindLocalizedSensor = Localizer.gsText(1001, 102, csKindSensor);
            fsKindLocalizedModule = Localizer.gsText(1001, 103, csKindModule);
        }

        /// <summary>
        /// Gives null if gLocalize has not yet run.
        /// </summary>
        public override string ToString() => PartKind.gsKindToLocalizedText(fePartKind);
    }
}
