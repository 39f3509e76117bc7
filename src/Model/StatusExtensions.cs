using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace OLB_Workflow.WPF.Model
{
    public static class StatusExtensions
    {
        public static string GetDescription(this OlbTransaction.Status status)
        {
            return typeof(OlbTransaction.Status).GetField(status.ToString()).GetCustomAttribute<DescriptionAttribute>().Description;
        }

        /// <summary>
        /// The status whose description is the given text; any other text throws.
        /// </summary>
        public static OlbTransaction.Status GetValueFromDescription(string description)
        {
            return Enum.GetValues<OlbTransaction.Status>().First(status => GetDescription(status) == description);
        }
    }
}
