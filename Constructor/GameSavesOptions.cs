/*
 * Creates one option per save slot for the current player tag, keyed by slot index and labelled
 * with the slot's text.
 */
namespace Constructor
{
	public sealed class GameSavesOptions : Options
	{
		public GameSavesOptions()
		{
			StorageProxy.Slot[] slots = StorageProxy.GetSavedSlots(BaseState.PlayerTagName);
			for (int i = 0; i < StorageProxy.MaxSlots; i++)
				options[i.ToString()] = new Option(slots[i].ToString(), slots[i]);
		}
	}
}
