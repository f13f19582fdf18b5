using System;

namespace Garretor.Dispenser.Entities.EQPStatuses
{
    /// <summary>
    /// One status record: the equipment entered Status at CurrentTime.
    /// </summary>
    public class EQPCurrentStatusEntity
    {
        public DateTime CurrentTime { get; set; }

        /// <summary>
        /// The value of an EQPStatusType.
        /// </summary>
        public int Status { get; set; }
    }
}
