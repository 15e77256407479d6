/*
 * Foam caches its starting transform and exposes an alpha setter capped at 0.6. FoamController
 * runs every frame, in edit mode too, and drives the visible foams along a sine wave. While the
 * wave rises, the foam moves and stretches with it. While it falls, the foam moves at one tenth of
 * the offset and keeps its width. The foam fades as the wave drops.
 */
using UnityEngine;

public class Foam : MonoBehaviour
{
	public SpriteRenderer sprite;
	float start_pos_y, start_scale_y, start_scale_x;

	void Start()
	{
		sprite = GetComponent<SpriteRenderer>();
		start_pos_y = transform.localPosition.y;
		start_scale_y = transform.localScale.y;
		start_scale_x = transform.localScale.x;
	}

	public float Alpha
	{
		set
		{
			// The cap keeps foam partly transparent: with amplitude 1, requested alpha reaches 2
			// but is set to 0.6.
			if(value > 0.6f)
				value = 0.6f;

			sprite.color = new Color(1f, 1f, 1f, value);
		}
	}
	public float Start_P_Y
	{
		get
		{
			return start_pos_y;
		}
	}
	public float Start_S_Y
	{
		get
		{
			return start_scale_y;
		}
	}
	public float Start_S_X
	{
		get
		{
			return start_scale_x;
		}
	}
}

[ExecuteInEditMode]
public class FoamController : MonoBehaviour {

	public Foam[] myFoams;
	public float amplitude = 1f;
	public float speed = 1f;
	public float offset;

	float currenMove, prevMove;
	bool toCoast;
	Vector3 pos;

	void UpdateWaves()
	{
		prevMove = currenMove;
		// The value always stays between −2 × amplitude and 0; with amplitude 1, it runs from −2
		// at the trough to 0 at the crest.
		currenMove = amplitude * Mathf.Sin(Time.time * speed + offset) - amplitude;
		// The foam is heading to the coast whenever the offset did not decrease since the last
		// frame.
		toCoast = prevMove <= currenMove;

		for(int i = 0; i < myFoams.Length; i++)
		{
			// Foams that are off screen keep their last transform.
			if(myFoams[i].sprite.isVisible)
			{
				if(toCoast)
				{
					myFoams[i].gameObject.transform.localPosition = new Vector3(0f, currenMove, 0f);
					myFoams[i].gameObject.transform.localScale = new Vector3(myFoams[i].Start_S_X - currenMove * 0.3f, 1f - currenMove * 0.5f, 1f);
				}
				else
				{
					myFoams[i].gameObject.transform.localPosition = new Vector3(0f, currenMove * 0.1f, 0f);
					myFoams[i].gameObject.transform.localScale = new Vector3(myFoams[i].gameObject.transform.localScale.x, 1f - currenMove, 1f);
				}
				// Alpha is 0 at the trough and grows to 2 × amplitude at the crest before the cap
				// applies.
				myFoams[i].Alpha = amplitude * 2f + currenMove;
			}
		}
	}

	// Update is called once per frame
	void Update ()
    {UpdateWaves();
	}
}
