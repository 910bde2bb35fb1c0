/*
 * A spy communication behavior with an empty constructor and an empty private handler for spy
 * data.
 */
using NORRILIA.DataObjects;
using NORRILIA.Layers.Communication.Behaviors;

namespace NORRILIA.Layers.Hardware.Spy.Behaviors
{
	public class SpyCommonBehavior : AbstractCommunicationBehavior
	{
        public SpyCommonBehavior()
        {
        }

        private void OnSpyDataReceived(MpSpyData spyData)
		{
		}

    }
}
