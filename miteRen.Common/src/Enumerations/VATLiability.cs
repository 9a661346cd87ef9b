namespace miteRen.Common.Enumerations;

public enum VATLiability
{
    /// <summary>
    /// Zero is the default, so an unset field reads as no data rather than Yes or No.
    /// </summary>
    NoData = 0,     // ne izpolnjujem podatka
    Yes = 1,        //  DA
    No = 2,         // NE
    ExportOrEU = 3, //  izvoz ali promet EU
    JavnaUstanova = 4 // javna ustanova
}
