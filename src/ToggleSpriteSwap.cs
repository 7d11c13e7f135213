/*
 * Swaps the toggle's image between its starting sprite and StateOnSprite each time the toggle's
 * value changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleSpriteSwap : Toggle
{
	[SerializeField]
	public Sprite StateOnSprite;

	private Sprite _stateOffSprite;

	protected override void Start()
	{
		base.Start();
		_stateOffSprite = image.sprite;
		onValueChanged.AddListener(val =>	image.sprite = val ? StateOnSprite : _stateOffSprite);
	}
}
