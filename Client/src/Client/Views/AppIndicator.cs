/*
 * Category and status enumerations for an application indicator, with implicit values from zero.
 */
namespace Client.Views;

public enum IndicatorCategory
{
    ApplicationStatus,
    Communications,
    SystemServices,
    Hardware,
    Other
}

public enum IndicatorStatus
{
    Passive,
    Active,
    NeedsAttention
}
