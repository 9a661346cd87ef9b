/*
 * Defines attributes that tag properties. CommonParam, UserParam, DeviceParam and ViewParam are
 * markers, and DeviceParam also carries a ShowInEditor flag. ReportPaperAttribute and
 * ReportTypeAttribute attach a PaperType or ReportType value. CountryAttribute, which can also go
 * on fields, lists the countries a member applies to. None of them has behaviour; they only hold
 * the values set here.
 */
using System;
using miteRen.Common.Enumerations;
using miteRen.Common.Enumerations.Report;

namespace miteRen.Common.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class CommonParam : Attribute { }

    [AttributeUsage(AttributeTargets.Property)]
    public class UserParam : Attribute { }

    [AttributeUsage(AttributeTargets.Property)]
    public class DeviceParam : Attribute
    {
        /// <summary>
        /// Defaults to true, so a plain [DeviceParam] leaves ShowInEditor on; hiding a property
        /// needs ShowInEditor = false.
        /// </summary>
        public bool ShowInEditor { get; set; } = true;
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class ViewParam : Attribute { }

    [AttributeUsage(AttributeTargets.Property)]
    public class ReportPaperAttribute : Attribute
    {
        public PaperType PaperType { get; set; }

        public ReportPaperAttribute(PaperType paperType)
        {
            PaperType = paperType;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class ReportTypeAttribute : Attribute
    {
        public ReportType ReportType { get; set; }

        public ReportTypeAttribute(ReportType reportType)
        {
            ReportType = reportType;
        }
    }

    // Marks properties or fields that apply only to the listed countries.
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class CountryAttribute(params Country[] countries) : Attribute
    {
        /// <summary>
        /// Holds the params array as passed, so [Country] with no arguments gives an empty array.
        /// Because AllowMultiple is false, a member lists all its countries in one attribute.
        /// </summary>
        public Country[] Countries { get; } = countries;
    }
}
