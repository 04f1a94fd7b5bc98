/*
 * Lists purchase states; PURCHASED is zero and thus the default value.
 */
namespace FuseMisc {
public enum IAPState
{
    PURCHASED,
    CANCELED,
    REFUNDED
}
}
