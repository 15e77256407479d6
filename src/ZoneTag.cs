/*
 * Shows the owning area's price as text on Start, whenever Set assigns an area, and also in edit
 * mode.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class ZoneTag : MonoBehaviour
{
	[SerializeField]
	private Area owner;

	[SerializeField]
	private Text price;

	public Vector2 Position = new Vector2(0.5f, 0.5f);

	private void Start()
	{
		this.Apply();
	}

	public void Set(Area _area)
	{
		this.owner = _area;
		this.Apply();
	}

	private void Apply()
	{
		this.price.text = this.owner.Price.ToString();
	}
}
