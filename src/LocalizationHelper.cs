/*
 * Chooses the UI culture from the -lang option and shows message boxes laid out for it. Init maps
 * the upper-cased option through LookupCulture and applies the result to the current thread and to
 * Resources. Only after that does it touch the lazily created instance, whose constructor captures
 * the thread's UI culture. Init therefore has to run before CultureInfo is first read, otherwise
 * the culture from before Init stays cached. The ShowMessage overloads add right-to-left reading
 * when the captured culture needs it.
 */
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

using ActivationTool.Resource_Definitions;

namespace ActivationTool
{
    internal class LocalizationHelper
    {
        private CultureInfo m_CultureInfo;

        private LocalizationHelper()
        {
            // The culture is captured once, so later changes to the thread's culture are not seen
            // through CultureInfo.
            m_CultureInfo = Thread.CurrentThread.CurrentUICulture;
        }

        internal static CultureInfo CultureInfo
        {
            get
            {
                return ThreadGuard.Instance.m_CultureInfo;
            }
        }

        internal static LocalizationHelper Init()
        {
            if (!string.IsNullOrEmpty(CommandlineArgs.Language))
            {
                // An unrecognised code returns the current UI culture, so the two assignments
                // below leave the effective culture unchanged.
                CultureInfo culture = LookupCulture(CommandlineArgs.Language);
                Thread.CurrentThread.CurrentUICulture = culture;
                Resources.Culture = culture;
            }
            return ThreadGuard.Instance;
        }

        /// <summary>
        /// Keys are upper-case because Parse upper-cases -lang; for example, 'PT' and 'PT-BR' both
        /// give pt-BR. The region forms of Chinese fold into zh-Hans or zh-Hant, except ZH-HK,
        /// which stays zh-HK. Matching is case-sensitive, so a lower-case code passed straight in
        /// reaches the default case.
        /// </summary>
        internal static CultureInfo LookupCulture(string lang)
        {
            switch (lang)
            {
                case "ARA":
                case "AR":
                    return CultureInfo.GetCultureInfo("ar-LB");
                case "ZHH":
                case "ZH-HK":
                    return CultureInfo.GetCultureInfo("zh-HK");
                case "CHS":
                case "ZH":
                case "ZH-HANS":
                case "ZH-CN":
                case "ZH-SG":
                    return CultureInfo.GetCultureInfo("zh-Hans");
                case "CHT":
                case "ZH-HANT":
                case "ZH-MO":
                case "ZH-TW":
                    return CultureInfo.GetCultureInfo("zh-Hant");
                case "ENG":
                case "EN":
                    return CultureInfo.GetCultureInfo("en-US");
                case "FRA":
                case "FR":
                    return CultureInfo.GetCultureInfo("fr-FR");
                case "DEU":
                case "DE":
                    return CultureInfo.GetCultureInfo("de-DE");
                case "ELL":
                case "EL":
                    return CultureInfo.GetCultureInfo("el-GR");
                case "ITA":
                case "IT":
                    return CultureInfo.GetCultureInfo("it-IT");
                case "JPN":
                case "JA":
                    return CultureInfo.GetCultureInfo("ja-JP");
                case "KOR":
                case "KO":
                    return CultureInfo.GetCultureInfo("ko-KR");
                case "PTB":
                case "PT":
                case "PT-BR":
                    return CultureInfo.GetCultureInfo("pt-BR");
                case "ESP":
                case "ES":
                    return CultureInfo.GetCultureInfo("es-ES");
                case "TRK":
                case "TR":
                    return CultureInfo.GetCultureInfo("tr-TR");
                case "VIT":
                case "VNM":
                case "VI":
                    return CultureInfo.GetCultureInfo("vi-VN");
                default:
                    return CultureInfo.CurrentUICulture;
            }
        }

        internal static DialogResult ShowMessage(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            // For a right-to-left culture, such as the Arabic culture returned for 'AR',
            // RtlReading is passed, and otherwise no options are passed.
            return MessageBox.Show(text, caption, buttons, icon, MessageBoxDefaultButton.Button1,
                CultureInfo.TextInfo.IsRightToLeft ? MessageBoxOptions.RtlReading : 0);
        }


        internal static DialogResult ShowMessage(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            // This does the same as the overload above, but the box is owned by the given window.
            return MessageBox.Show(owner, text, caption, buttons, icon, MessageBoxDefaultButton.Button1,
                CultureInfo.TextInfo.IsRightToLeft ? MessageBoxOptions.RtlReading : 0);
        }

        private class ThreadGuard
        {
            // The explicit static constructor keeps the instance from being built before its
            // first use.
            static ThreadGuard()
            {
            }

            internal static readonly LocalizationHelper Instance = new LocalizationHelper();
        }
    }
}
