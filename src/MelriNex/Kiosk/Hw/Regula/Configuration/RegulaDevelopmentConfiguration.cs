/*
 * Carries development settings and resolves the option named by SelectOption, falling back to the
 * first Options entry when that name is null, empty or not a key.
 */
using System.Collections.Generic;
using System.Linq;

namespace MelriNex.Kiosk.Hw.Regula.Configuration
{
    public class RegulaDevelopmentConfiguration
    {
        public bool IsDevelopment { get; set; }

        public string SelectOption { get; set; }

        public RegulaDevelopmentOption GetOption()
        {
            if (string.IsNullOrEmpty(SelectOption)
                || !Options.TryGetValue(SelectOption, out var option))
            {
                // First() throws if Options is empty.
                return Options.First().Value;
            }
            return option;
        }
        public Dictionary<string, RegulaDevelopmentOption> Options { get; set; }
            = [];
    }
}
