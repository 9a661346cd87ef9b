/*
 * Tags the kind of message the mailer sends, with None as zero and Priloga, value 8, after the
 * seven PN-prefixed kinds.
 */
namespace miteRen.Common.Enumerations.Email;

public enum MailerMessageType
{
    None = 0,
    PNPotrjevalec = 1,
    PNPotrjen = 2,
    PNLikvidator = 3,
    PNLikvidiran = 4,
    PNZavrnjen = 5,
    PNNalog = 6,
    PNPotLikObvescanje = 7,

    Priloga = 8,
}
