/*
 * Bonus wheel window: Awake builds 24 lights around the wheel, Update cycles their colors, and the
 * roll buttons start a one-second hinge-motor spin. The static rolling flag gates spins and is
 * read by LookDown.
 */
using System.Collections;
using Mimenia.SDK.GUI;
using UnityEngine;
using UnityEngine.UI;

public class UIRoulette : WindowBase 
{
	[SerializeField]
	private Color[] colors;
	public Image pointImage;
	private Image[]  pointImages;
	public Transform roll;
	[SerializeField]
	private RectTransform detector;
	private HingeJoint2D hinge;
    [SerializeField]
    private Button closeButton;
    [SerializeField]
    private Button rollButton;
    [SerializeField]
    private Button rollButton2;
    public static bool rolling = true;
	
	void ReGenPoints()
	{
		if (pointImages == null)
		{
			float radius =  (pointImage.rectTransform.anchoredPosition).magnitude;
			pointImages = new Image[24];
			Image added = null;
			int pointIndex = 0;
			// radius is the template's distance from the centre. i runs from 32 down to 0
			// skipping multiples of 4, which leaves 24 values to match the array, and each light
			// sits at i sixteenths of a turn; the template itself is used for the first light.
			for (int i = 32; i >= 0; i--)
			{
				if (i % 4 == 0) continue;
					
				if (added == null)
				{
					added = pointImage;
				}
				else
					added = Instantiate(pointImage.gameObject).GetComponent<Image>();

				added.transform.parent = roll;
				added.transform.localScale = Vector3.one;
				added.rectTransform.anchoredPosition = new Vector2(Mathf.Sin(2 * Mathf.PI / 16f * i) * radius, 
				                                               	   Mathf.Cos(2 * Mathf.PI / 16f * i) * radius);
				pointImages[pointIndex++] = added;
			}
		}
	}

	float colorTimer;
	int colorShift = 0;
	void Update()
	{
		colorTimer -= Time.deltaTime;
		if (colorTimer < 0)
		{
			colorTimer = 0.25f;
		}
		else
			return;

		colorShift++;
		// Every 0.25 s, colorShift steps through 0 to 3 and wraps, and light i takes colors[(colorShift+i)%4].
		// For example, with colorShift at 1, light 2 shows colors[3], so colors needs at least four
		// entries.
		if (colorShift > 3)
			colorShift = 0;

		for (int i = 0; i < pointImages.Length; i++)
		{
			pointImages[i].color = colors[(colorShift+i) % 4];
		}
	}

	void Awake()
	{
		hinge = roll.GetComponent<HingeJoint2D> ();
		ReGenPoints();
	}
	
	public override void OnOpen()
	{
        // Listeners are added on each opening and removed in OnClose, so they never stack.
        closeButton.onClick.AddListener(() => Close());
        rollButton.onClick.AddListener(doRoll);
        rollButton2.onClick.AddListener(doRoll);
		hinge.useMotor = false;
		rolling = false;
	}

	public override void OnClose()
	{
        closeButton.onClick.RemoveAllListeners();
        rollButton.onClick.RemoveAllListeners();
        rollButton2.onClick.RemoveAllListeners();
    }

    public void LoadData()
	{
        Open();
	}

	void doRoll()
	{
		// roller sets rolling to true, and this class clears it only in OnOpen, so one spin is
		// allowed per opening.
		if (!rolling) StartCoroutine(roller());
	}

	IEnumerator roller()
	{
		rolling = true;
		hinge.useMotor = true;
		
		yield return new WaitForSeconds(1);

		hinge.useMotor = false;
	}

    public static void Show()
    {
        GUIManager.Instance.GetWindow<UIRoulette>().LoadData();
    }
}
