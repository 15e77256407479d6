/*
 * Lays out a production entity's drops over a fixed set of child TableItem cells and animates
 * them. Awake binds to the EntityView's ComponentJobQueueData and subscribes to its events. Each
 * drop update reruns the layout and starts an idle animation coroutine that moves over the filled
 * cells one at a time. With UseGrowthAnimation, the running job takes a cell whose sprite steps
 * through GrowthFrames as the job's timer advances, and that cell is cleared when the job
 * finishes. FindIcons collects the cells, and Awake removes the component when none are listed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Candlelight;
using Mimenia.SDK.Entities;

[ExecuteInEditMode]
public class ItemTableController : MonoBehaviour
{
	/// <summary>
	/// Filled in Awake from this GameObject's EntityView and its entity; they are not serialized,
	/// so they never persist in the scene.
	/// </summary>
	[System.NonSerialized][HideInInspector]  public EntityView View;
	[System.NonSerialized][HideInInspector]  public ComponentJobQueueData Data;

	/// <summary>
	/// Если значение true, то данная таблица будет разделять товары.
	/// </summary>
	public bool SplitDrop;

    /// <summary>
    /// Если значение true, то вместо иконки предмета будет проигрываться анимация роста.
    /// </summary>
    public bool UseGrowthAnimation;

    /// <summary>
    /// Если установлено поле custom production sprite то замена иконки предмета, будет происходить на данную картинку.
    /// </summary>
    public Sprite CustomProductionSprite;

    /// <summary>
    /// Поле, которое отвечает за анимацию таблицы.
    /// </summary>
    public AnimationType Animation;

	/// <summary>
	/// Guards against subscribing twice, because Awake calls OnEnable itself and Unity calls it
	/// again after Awake.
	/// </summary>
	private bool isSubscribed;

	/// <summary>
	/// Child cells filled by FindIcons; their order decides which cell each drop lands in.
	/// </summary>
	[SerializeField] private TableItem[] icons;
	/// <summary>
	/// Serialized stores behind IsClickable and DisableAutoScale; the property setters also push
	/// the value to every cell.
	/// </summary>
	[PropertyBackingFieldAttribute(typeof(ItemTableController), "IsClickable")][SerializeField] private bool isClickable;
	[PropertyBackingFieldAttribute(typeof(ItemTableController), "DisableAutoScale")][SerializeField] private bool disableAutoScale;

    public enum AnimationType
    {
        None,
        Shaking,
        Jumping,
        Pulsing
    }

	/// <summary>
	/// Tracks how much of one production entry is still unplaced while UpdateIcons spreads entries
	/// over cells; it starts at the entry's own Count.
	/// </summary>
	private class TableElement
    {
        private Mimenia.SDK.Entities.EntityProduction item;
		private int count;
        public Mimenia.SDK.Entities.EntityProduction Item
        {
			get
			{
				return item;
			}
        }
		public int Count
		{
			get
			{
				return count;
			}
			set
			{
				count = value;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ItemTableController+TableElement"/> class.
		/// </summary>
		/// <param name="_element">Element.</param>
		public TableElement(Mimenia.SDK.Entities.EntityProduction _element)
		{
			this.item = _element;
			this.count = _element.Count;
		}
    }

	#region Public fields
    /// <summary>
    /// Анимация роста.
    /// </summary>
    public Sprite[] GrowthFrames = new Sprite[0];

	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="ItemTableController"/> is clickable.
	/// </summary>
	/// <value><c>true</c> if is clickable; otherwise, <c>false</c>.</value>
	public bool IsClickable
	{
		get
		{
			return isClickable;
		}
		set
		{
			this.isClickable = value;
			foreach (TableItem item in this.icons)
			{
				item.IsClickable = value;
			}
		}
	}
	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="ItemTableController"/> disable auto scale.
	/// </summary>
	/// <value><c>true</c> if disable auto scale; otherwise, <c>false</c>.</value>
	public bool DisableAutoScale
	{
		get
		{
			return this.disableAutoScale;
		}
		set
		{
			this.disableAutoScale = value;
			foreach (TableItem item in this.icons)
			{
				item.AutoScale = !value;
			}
		}
	}
	#endregion
	
	private void Awake()
	{
		// With no cells there is nothing to drive, so the component removes itself; the later
		// checks use Destroy(), which also blanks every cell.
		if (icons.Length == 0)
		{
			Debug.LogError("No icons listed. You probably do not have any ItemTable objects inside or forgot to apply the prefab.");
			Destroy(this);
			return;
		}
		View = GetComponent<EntityView>();
		if (View == null)
		{
			Destroy();
			return;
		}
		Data = View.Entity.GetData<ComponentJobQueueData>();
		if (Data == null)
		{
			Debug.LogError("Item Table Error! Entity does not have ComponentJobQueueData");
			Destroy();
			return;
		}
		// Subscribes before the first layout so that later updates are not missed; isSubscribed
		// turns Unity's own OnEnable call into a no-op.
		OnEnable();
		// Picks up a job that was already running before this view appeared.
		if (UseGrowthAnimation && Data.GetCurrentJob() != null)
		{
			BeginGrowth(Data, Data.GetCurrentJob());
		}
		UpdateTable(Data);
	}
	private void Destroy()
	{
		for (int i = icons.Length - 1; i >= 0; i--)
		{
			icons[i].Set(null, true);
		}
		Destroy(this);
	}
	public void FindIcons()
	{
		icons = GetComponentsInChildren<TableItem>();
		foreach (TableItem item in icons)
		{
			item.Owner = this;
		}
		// Reassigning the properties pushes the stored flags onto the newly found cells, which
		// sets each cell's collider and scale.
		IsClickable = isClickable;
		DisableAutoScale = disableAutoScale;
	}
	#region Enable/Disable
	private void OnEnable()
	{
		if (Data == null || isSubscribed) return;
		isSubscribed = true;
		Data.OnDropUpdate += UpdateTable;
        // Growth events are wired only when UseGrowthAnimation is set, and OnDisable removes them
        // only under the same flag.
        if (UseGrowthAnimation)
        {
            Data.OnProduceBegin += BeginGrowth;
            Data.OnProduceUpdate += UpdateGrowth;
            Data.OnProduceFinish += EndGrowth;
        }
	}
	private void OnDisable()
	{
		if (Data == null || !isSubscribed) return;
		isSubscribed = false;
		Data.OnDropUpdate -= UpdateTable;
        if (UseGrowthAnimation)
        {
            Data.OnProduceBegin -= BeginGrowth;
            Data.OnProduceUpdate -= UpdateGrowth;
            Data.OnProduceFinish -= EndGrowth;
        }
    }
	#endregion

	#region UpdateTable
	private void UpdateTable(ComponentJobQueueData _data)
	{
		// Copies the drops into a list, lays them out over the cells, then starts the idle
		// animation unless one is already running.
		UpdateIcons(new List<EntityDrop>(_data.GetDrop()), ApplyDrop);
		AnimStart();
	}
	/// <summary>
	/// Применяет содержание к таблице.
	/// </summary>
	/// <param name="_tableItem">Table item.</param>
	/// <param name="_entityDrop">Entity drop.</param>
	private void ApplyDrop(TableItem _tableItem, EntityDrop _entityDrop)
	{
		// When CustomProductionSprite is set it replaces the item icon in every cell, but the cell
		// still records the real drop.
		if (CustomProductionSprite == null)
			_tableItem.Set(_entityDrop);
		else
			_tableItem.Set(_entityDrop, CustomProductionSprite);
	}
	private void ApplyJob(TableItem _tableItem, EntityJob _entityDrop)
	{
		// Passing false keeps the cell's Drop, so UpdateIcons can assign the job to it straight
		// afterwards.
		_tableItem.Set(_entityDrop.AsItem.icon, false);
	}

    private void BeginGrowth(ComponentJobQueueData _data, EntityJob _entityJob)
    {
        // Puts the running job into one free cell, then sets its current growth frame.
        UpdateIcons(new List<EntityJob>() { _entityJob }, ApplyJob);
        UpdateGrowth(_data, _entityJob);
    }
    private void EndGrowth(ComponentJobQueueData _data, EntityJob _entityJob)
    {
		// Hides every cell that holds the finished job, which frees it for the next layout.
		for (int i = icons.Length - 1; i >= 0; i--)
		{
			if (icons[i].Drop == _entityJob)
			{
				icons[i].Reset();
			}
		}
    }
    private void UpdateGrowth(ComponentJobQueueData _data, EntityJob _job)
    {
        if (icons.Length == 0) return;
        // The frame counts up as Timer counts down. Example with 4 frames and Length 10: Timer 10
        // gives 4 - floor(3.6) - 1 = 0, and Timer 1 gives 4 - 0 - 1 = 3. This stays in range while
        // Timer is between 1 and Length.
        int frame = GrowthFrames.Length - Mathf.FloorToInt(GrowthFrames.Length * ((float)(_job.Timer - 1) / (float)_job.Length)) - 1;
		for (int i = icons.Length - 1; i >= 0; i--)
		{
			// Only cells linked to this job change sprite; passing false keeps that link.
			if (icons[i].Drop == _job)
			{
				icons[i].Set(GrowthFrames[frame], false);
			}
		}
    }

	/// <summary>
	/// Runs in two passes. The first pass keeps cells whose current content still has units left
	/// and subtracts what they show. The second pass fills the empty cells, in cell order, with the
	/// entries that still have units, taken in list order.
	/// </summary>
	private void UpdateIcons<T>(List<T> drops, System.Action<TableItem, T> _applyIcon) where T : EntityProduction
    {
		Dictionary<EntityProduction, TableElement> elements = new Dictionary<EntityProduction, TableElement>();

		// Each entry must appear only once, because Dictionary.Add throws on a repeated key.
		foreach (T drop in drops)
			elements.Add(drop, new TableElement(drop));
	
		foreach (TableItem icon in icons)
		{
			EntityProduction iconDrop = icon.Drop;
			if (iconDrop == null)
			{
				icon.Reset();
				continue;
			}
			// A cell holding something that is not in the new list is checked against a fresh
			// element with that entry's full count, so it is kept unless that count is zero or
			// less.
			TableElement element = (elements.ContainsKey(iconDrop) ? elements[iconDrop] : new TableElement(iconDrop));
			if (element.Count <= 0)
			{
				icon.Reset();
				continue;
			}
			// Each kept cell uses up one unit when splitting, otherwise the whole count. Example:
			// with SplitDrop, a drop of Count 3 already shown in two cells leaves 1 unit to place.
			element.Count -= (SplitDrop ? 1 : iconDrop.Count);
		}

		if (drops.Count == 0)
			return;
		int _currentIndex = 0;
		TableElement _current = null;
		foreach (TableItem icon in icons)
		{
			if (icon.Drop != null)
				continue;

			// Advances through the list to the next entry with units left; once none remain, the
			// rest of the free cells stay empty.
			if (_current == null)
			while (_currentIndex < drops.Count)
			{
				_current = elements[drops[_currentIndex++]];
				if (_current.Count <= 0) 
				{
					_current = null;
					continue;
				}
				break;
			}
			if (_current == null)
				return;
			_applyIcon.Invoke(icon, _current.Item as T);
			icon.Drop = _current.Item;
			
			// Example: with SplitDrop, Count 3 fills three free cells with one unit each; without
			// SplitDrop, one cell takes all 3.
			_current.Count -= (SplitDrop ? 1 : _current.Item.Count);
			if (_current.Count <= 0) _current = null;
		}
    }
	#endregion
	#region Animation
	/// <summary>
	/// Stops the running coroutine and restores the animated cell's position and scale saved in
	/// GetDrop; clearing AnimRoutine lets AnimStart run again.
	/// </summary>
	private void AnimStop()
    {
        if (AnimRoutine != null)
        {
            StopCoroutine(AnimRoutine);
            AnimRoutine = null;
            if (trans != null)
            {
                trans.localPosition = position;
                trans.localScale = scale;
            }
        }
    }
	private void AnimStart()
	{
		// At most one animation coroutine runs, and only while the data reports a drop.
		if (Animation == AnimationType.None || AnimRoutine != null) return;
		if (!Data.GotDrop()) return;
		trans = null;
		DropIndex = 0;
		IEnumerator anim = null;
		switch (Animation)
		{
			case AnimationType.Pulsing:
				anim = AnimPulse();
				break;
			case AnimationType.Shaking:
				anim = AnimShake();
				break;
			case AnimationType.Jumping:
				anim = AnimJump();
				break;
		}
		if (anim != null) AnimRoutine = StartCoroutine(anim);
	}
	private Coroutine AnimRoutine;
	private int DropIndex;
	private Transform trans;
	private Vector3 scale;
	private Vector3 position;
	/// <summary>
	/// Moves DropIndex in a cycle to the next cell that holds something, starting after the current
	/// index; with 3 cells and DropIndex 0 it checks 1, 2, then 0. It saves the chosen cell's scale
	/// and position so ResetDrop and AnimStop can restore them.
	/// </summary>
	private bool GetDrop()
	{
		if (!Data.GotDrop())
		{
			trans = null;
			return false;
		}
		for (int i = 0; i < icons.Length;i++)
		{
			DropIndex = ++DropIndex % icons.Length;
			if (icons[DropIndex].Drop != null)
			{
				trans = icons[DropIndex].transform;
   				scale = trans.localScale;
    			position = trans.localPosition;
				return true;
			}
		}
		trans = null;
		return false;
	}
	private void ResetDrop()
	{
		if (trans != null)
		{
			trans.localPosition = position;
			trans.localScale = scale;
		}
	}
	private IEnumerator AnimJump()
    {
        // Offset and scale keyframes sampled by Extensions.Lerp at the current progress; the scale
        // keys multiply the saved scale to squash and stretch the cell around the hop.
        Vector3[] pos = {Vector3.zero, Vector3.zero, Vector3.up * 0.1f, Vector3.up * 0.12f, Vector3.up * 0.09f, Vector3.zero, Vector3.zero};
        Vector3[] scl = {Vector3.one, new Vector3(1.05f, 0.95f, 1f), new Vector3(0.95f, 1.05f, 1f), new Vector3(0.99f, 1.01f, 1f), Vector3.one, new Vector3(0.99f, 1.01f, 1f), new Vector3(0.95f, 1.05f, 1f), new Vector3(0.93f, 1.1f, 1f), new Vector3(1.08f, 0.92f, 1f), Vector3.one};
        while (Data.GotDrop())
        {
            // Each round waits 1.5 to 3 seconds, then animates the next filled cell.
            yield return new WaitForSeconds(UnityEngine.Random.Range(1.5f, 3f));
			if (!GetDrop()) break;
            float progress = 0.0f;
            while (progress < 1.0f)
            {
                if (trans == null) break;
                trans.localPosition = position + Extensions.Lerp(pos, progress);
                trans.localScale = Vector3.Scale(Extensions.Lerp(scl, progress), scale);
                // The 1.1 factor makes one jump last about 0.91 seconds.
                progress += Time.deltaTime * 1.1f;
                yield return null;
            }
            ResetDrop();
        }
        // Reached once the drops run out; it clears AnimRoutine so the next table update can
        // restart the animation.
        AnimStop();
    }
    private IEnumerator AnimShake()
    {
        Vector3[] randomPositions = new Vector3[5];
        // The offsets are made once per coroutine run, so every shake in that run repeats the same
        // pattern.
        for (int i = randomPositions.Length - 1; i >= 0; i--) randomPositions[i] = (Vector3)(Vector2.one.RandomXY(-0.01f, 0.01f));
        while (Data.GotDrop())
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(1.5f, 3f));
            if (!GetDrop()) break;
            float progress = 0.0f;
            while (progress < 1.0f)
            {
                if (trans == null) break;
                // The sine envelope is zero at progress 0 and 1, so the cell starts and ends at
                // its saved position.
                trans.localPosition = position + Extensions.Lerp(randomPositions, progress) * Mathf.Sin(Mathf.PI * progress);
                progress += Time.deltaTime;
                yield return null;
            }
            ResetDrop();
        }
        AnimStop();
    }
    private IEnumerator AnimPulse()
    {
        while (Data.GotDrop())
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(1.5f, 3f));
            if (!GetDrop()) break;
            float progress = 0.0f;
            while (progress < 1.0f)
            {
                if (trans == null) break;
                // The scale peaks at 1.1 times the saved scale halfway through, where the sine
                // reaches 1.
                trans.localScale = scale * (1.0f + 0.1f * Mathf.Sin(Mathf.PI * progress));
                progress += Time.deltaTime;
                yield return null;
            }
            ResetDrop();
        }
        AnimStop();
    }
    #endregion
}
