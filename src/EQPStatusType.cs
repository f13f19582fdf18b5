/*
 * Equipment states, each stored in a record's Status as its int value.
 */
namespace Garretor.Dispenser.Entities.EQPStatuses
{
    public enum EQPStatusType
    {
        Run = 0,
        Idle = 1,
        Alarm = 2,
        Stop = 3,
    }
}
