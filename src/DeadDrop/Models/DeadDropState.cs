/*
 * The snapshot saved and restored by DeadDropController: the opened case still waiting for
 * collection, if any, and the unopened owned cases.
 */
using System.Collections.Generic;

namespace DeadDrop.Models
{
    public class DeadDropState
    {
        public DeadDropSuitCase OpenedCase;
        public List<DeadDropSuitCase> OwnedCases;
    }
}
