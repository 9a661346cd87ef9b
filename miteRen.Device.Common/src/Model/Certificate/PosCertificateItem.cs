/*
 * Pairs an Id string with a Name string; both start as null.
 */
namespace miteRen.Device.Common.Model.Certificate;

public class PosCertificateItem
{
    public string Id { get; set; }
    public string Name { get; set; }
}
