/*
 * Three electrical protective measures. AutomaticDisconnection is the default zero.
 */
namespace ZenriZo.Domain.Model;

public enum ElectricalProtectiveMeasure
{
    AutomaticDisconnection,
    Selv,
    Separation,
}
