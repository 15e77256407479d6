/*
 * A button that opens the Tapjoy offer wall when released.
 */
using Mimenia.SDK.Plugins;

using UnityEngine.EventSystems;

public class TapJoyButton : EnhancedButton {

	public override void OnPointerUp(PointerEventData eventData)
	{
		base.OnPointerUp(eventData);
		TapjoyMimenia.ShowOffer();
	}
}
