/*
 * Kerberos key types, numbered as Kerberos encryption types; the values skip 2 and then jump to 17
 * and 18.
 */
namespace Microsoft.Identity.Client.Kerberos
{
    public enum KerberosKeyTypes
    {
        None = 0,
        DecCbcCrc = 1,
        DesCbcMd5 = 3,
        Aes128CtsHmacSha196 = 17,
        Aes256CtsHmacSha196 = 18
    }
}
