/*
 * Guides the player through buying an entity in the shop and placing it, repeating until the
 * wanted count is on the map. OnBegin fixes the target count, hooks builder, shop and inventory
 * events, and adds a Pause stage that holds the sequence. Each event updates the private state and
 * calls UpdateStage, which redraws the hint text, arrow or hand, and camera allowance for the
 * current step: open shop, pick category, pick subcategory, pick item, place. When enough entities
 * exist, the state becomes End and TryContinue is called. OnEnd unhooks every handler and clears
 * the hints.
 */
using UnityEngine;
using Mimenia.SDK;
using Mimenia.SDK.Entities;
using Mimenia.SDK.Items;
using Mimenia.SDK.Tutorial;

public class TutorialPrefabBuyItem : TutorialPrefab {
	public const string Name = "Entities/BuyEntity";
	public const string Description = "Последовательность действий для покупки предмета в магазине";
	
	[Header("Base")]
	public EntityData Entity;
	public bool AutoTarget = true; // When bought: apply entity target, otherwise, you should setup the target in your tutorial
    [Tooltip("Требуемое количество сущностей на карте. Если ввести отрицательное число, то будет (Текущее количество - Число). Т.е. -1 - это купить ещё одно здание.")]
    public int DesiredCount = -1;
	public bool QuitIsUnbuyable;
	public bool UsePreferedPosition;
	[VectorPositioner]
	public Vector3 PreferedPosition;
	private Transform preferedPositionTrans;
	
	[Header("Text")]
	public StringLocale TextClickShop;
	public StringLocale TextSelectCategory;
	public StringLocale TextSelectSubcategory;
	public StringLocale TextBuyObject;
	public StringLocale TextConfirmBought;
	
	[Header("Misc")]
	public bool UnblockOpenPart;
	public OpenType AutoOpen; // Sometimes you know, we want to tease our players and not let them open everything
	public enum OpenType { Off, CategorySelect, OpenShop }
	
	private State state;
	private ShopWindow.ShopItemPath path;
	
	private EntityBuilder builder;
	private int desiredCountTemp;
	
	protected override string Autoname() {
		if (Entity == null)
			return base.Autoname();
		return base.Autoname()+": "+Entity.name;
	}
	
	protected override void OnBegin() {

        Owner.Targets.Clear();
        Owner.UITargets.Clear();
		
		// Positive values are absolute; zero or negative values are relative. With 3 owned and
		// DesiredCount -1, the target is 3 - (-1) = 4. DesiredCount 0 gives the current count, so
		// CanBuy fails below.
		desiredCountTemp = DesiredCount > 0 ? DesiredCount : (Player.Current.Entities.GetEntities(Entity).Count - DesiredCount);
        
		// If the count is already reached, or the entity is unaffordable with QuitIsUnbuyable set,
		// the step completes before any handler is attached.
		if (!CanBuy()) {
			Complete();
			return;
		}
		
		// The marker transform carries the ghost preview and is the hand's target. It is built
		// once per run and destroyed in OnEnd, so a later begin recreates it.
		if (UsePreferedPosition && preferedPositionTrans == null) {
			preferedPositionTrans = new GameObject("temp").transform;
			preferedPositionTrans.position = PreferedPosition;
		}
		
		builder = null;
		
        Map.BeforeDragCancel += NotAllowed;
		EntityBuilder.OnGlobalPlaced += OnPlaced;
        // Entities with a build time are tracked through the placement confirm event; others
        // through the built event. Both paths end in OnBuilt's type filter.
        if (Entity.GetBuildTime(Player.Current) > 0) { // Onply works with buildings, because units can only be produced
			EntityBuilder.OnGlobalConfirm += OnBought;
		} else {
			EntityBuilder.OnGlobalBuilt += OnBuilt;
		}
        
		ShopWindow.instance.OnThisOpened += OnShopOpen;
		ShopWindow.instance.OnThisClosed += UpdateStage;
		ShopWindow.OnCategoryChanged += UpdateStage;
		ShopWindow.OnSubcategoryChanged += UpdateStage;
		Player.Current.Items.ItemsUpdatedEvent += CheckAvailable;
        // An entity that cannot be bought yet starts in WaitForAvailable, which CheckAvailable
        // leaves once inventory changes make it buyable. The hints are the same in both states.
        state = Entity.CanBuy(Player.Current) == EntityData.CanBuyResult.OK ? State.Shopping : State.WaitForAvailable;
        path = ShopWindow.instance.GetItemPath(Entity);
		
		// This pause never completes itself, so the prefab stays on it while the events drive
		// progress.
		AddStage<TutorialActionPause>(-1);
		
		if (AutoOpen == OpenType.OpenShop)
			ShopWindow.Show(Entity);

        UpdateStage();
    }

    /// <summary>
    /// With CategorySelect, each shop opening jumps straight to the entity's category and skips
    /// that hint.
    /// </summary>
    private void OnShopOpen() {
        if (AutoOpen == OpenType.CategorySelect)
            ShopWindow.instance.changeCategory(Entity);
    }
	
	protected override void OnEnd() {
		if (preferedPositionTrans != null)
			Destroy(preferedPositionTrans.gameObject);
		
        Mimenia.SDK.GUI.GUIManager.Instance.CloseAllWindows(false);
		UITutorialInterface.Hide(true);
		
		FloatingGUI.Hide(Root);
		
        EntityBuilder.OnGlobalPlaced -= OnPlaced;
        EntityBuilder.OnGlobalConfirm -= OnBought;
        EntityBuilder.OnGlobalBuilt -= OnBuilt;
        Map.BeforeDragCancel -= NotAllowed;
		
		ShopWindow.instance.OnThisOpened -= OnShopOpen;
		ShopWindow.instance.OnThisClosed -= UpdateStage;
		ShopWindow.OnCategoryChanged -= UpdateStage;
		ShopWindow.OnSubcategoryChanged -= UpdateStage;
		Player.Current.Items.ItemsUpdatedEvent -= CheckAvailable;
		
		GameCamera.instance.Zoom(GameCamera.ZoomLevel.Normal);
	}
	
	/// <summary>
	/// False once the map count reaches the target, or when QuitIsUnbuyable is set and the buy
	/// check does not return OK.
	/// </summary>
	private bool CanBuy() {
        if (Player.Current.Entities.GetEntities(Entity).Count >= desiredCountTemp)
			return false;
		if (QuitIsUnbuyable && Entity.CanBuy(Player.Current) != EntityData.CanBuyResult.OK)
			return false;
		return true;
	}
	
	/// <summary>
	/// Inventory changes matter only while waiting. The first change that makes the entity buyable
	/// switches to Shopping and redraws the hints.
	/// </summary>
	private void CheckAvailable(int _pId, int _pCount) {
		if (state != State.WaitForAvailable)
			return;
		
		if (Entity.CanBuy(Player.Current) == EntityData.CanBuyResult.OK) {
			state = State.Shopping;
			UpdateStage();
		}
	}
	
	protected override StateRes OnStageChangedLast() {
		UITutorialInterface.Hide(false);
		return StateRes.Continue;
	}
	
	private void ShowMessage(StringLocale _str, UITutorialInterface.TutorialPosition _position = UITutorialInterface.TutorialPosition.Center) {
		if (_StringLocale.IsAssigned(_str))
			UITutorialInterface.Show(_str, null,_position, false, null);
	}
	
	private void UpdateStage() {
		// Hints and the camera allowance are cleared first, so each call shows only one step's
		// guidance.
		UITutorialInterface.Hide(true);
		FloatingGUI.Hide(Root);
		
		GameCamera.Disallow(this);
		switch (state) {
		case State.WaitForAvailable:
		case State.Shopping:
			// Shop steps are checked in order: closed or still loading, category not chosen,
			// subcategory not chosen, and otherwise point at the item itself.
			if ((!ShopWindow.instance.IsOpened) || ShopWindow.instance.isLoading) {
				
				ShowPosition(false);
				
				ShowMessage(TextClickShop, UITutorialInterface.TutorialPosition.TopLeft);
				
				FloatingGUI.ArrowShow(Root, ShopButton.Instance.transform, Vector3.right, -90);
				GameCamera.Allow(this, UnblockOpenPart? GameCamera.Restrictions.Everything : GameCamera.Restrictions.None, null, ShopButton.Instance.gameObject);
				
			} else if (!ShopWindow.instance.IsCategorySelected(path)) {
				
				ShowPosition(false);
    
				ShowMessage(TextSelectCategory, UITutorialInterface.TutorialPosition.TopRight);
				
				GameObject gObject = ShopWindow.instance.GetCategoryObject(path).gameObject;
				FloatingGUI.ArrowShow(Root, gObject.transform, Vector3.right, -90);
				GameCamera.Allow(this, GameCamera.Restrictions.None, null, gObject);
			} else if (!ShopWindow.instance.IsSubcatSelected(path)) {
				
				ShowPosition(false);
				
				UnityEngine.UI.Button gObject = ShopWindow.instance.GetSubcategoryObject(path);

				ShowMessage(TextSelectSubcategory, UITutorialInterface.TutorialPosition.TopRight);

				FloatingGUI.ArrowShow(Root, gObject.transform, Vector3.right, -90);
				GameCamera.Allow(this, GameCamera.Restrictions.None, null, gObject.gameObject);
			} else {
				
				Transform transform = ShopWindow.instance.GetItemObject(path).transform;
				
				FloatingGUI.HandBegin(Root, transform, Easing.easeInOutBack);
				
				// If an entity of the parent type already exists, the camera shows the first one
				// and the hand drags toward it. Otherwise the hand goes to the preferred spot with
				// the camera zoomed near, or else to an offset of (3, -1, 0) from the item button.
				var entities = Player.Current.Entities.GetEntities(Entity.GetParent(Player.Current));
				if (entities.Count <= 0) {
					if (preferedPositionTrans != null) {
						ShowPosition(true);
						GameCamera.instance.Show(PreferedPosition);
						GameCamera.instance.Zoom(GameCamera.ZoomLevel.Near);
						FloatingGUI.HandAppend(Root, preferedPositionTrans);
					} else {
						FloatingGUI.HandAppend(Root, transform, null, new Vector3(3, -1f, 0f));
					}
				} else {
					GameCamera.instance.Show(entities[0].ViewObjectWorldPosition);
					FloatingGUI.HandAppend(Root, entities[0].ViewObjectTransform);
				}
				
				GameCamera.Allow(this, GameCamera.Restrictions.None, null, transform.gameObject, transform.parent.gameObject);
				
				ShowMessage(TextBuyObject, UITutorialInterface.TutorialPosition.TopRight);
			}
			break;
		case State.Placing:

			ShowMessage(TextConfirmBought, UITutorialInterface.TutorialPosition.TopLeft);
			ShowPosition(true);
			
			// The hand is drawn only while an object is actually being dragged on the map.
			if (Map.instance.CurrenltyDragged != null) {
				FloatingGUI.HandBegin(Root, Map.instance.CurrenltyDragged.transform, Easing.easeInOutBack);
				
				var entities = Player.Current.Entities.GetEntities(Entity.GetParent(Player.Current));
				if (entities.Count <= 0) {
					if (preferedPositionTrans != null)
						FloatingGUI.HandAppend(Root, preferedPositionTrans);
				} else {
					FloatingGUI.HandAppend(Root, entities[0].ViewObjectTransform);
				}
			}
			
			// builder is set in OnPlaced, which is the only place that enters Placing, so it is
			// never null here.
			GameCamera.Allow(this, GameCamera.Restrictions.Zoom | GameCamera.Restrictions.Move, new EntityBuilder[] { builder }, builder.ViewObject.BubbleNode.gameObject);
			break;
		}
	}
	
	private void OnPlaced(EntityBuilder _entityBuilder) {
        Debug.Log("Placed " + _entityBuilder.Entity.name);
		// Placements of any other entity type are ignored.
		if (_entityBuilder.Entity != Entity)
			return;

		builder = _entityBuilder;
		
		GameCamera.Disallow(this);
		state = State.Placing;
		UpdateStage();
	}
	
	private void OnBought(EntityBuilder _entityBuilder, bool _success) {
		// The builder is handed on to OnBuilt, which matches builders by Entity and other entities
		// by EntityData.
		OnBuilt(_entityBuilder, _success);
	}
	
	private void OnBuilt(EntityBase _entityBase, bool _success) {
		if (_entityBase is EntityBuilder) {
			if (((EntityBuilder)_entityBase).Entity != Entity)
				return;
		} else if (_entityBase.EntityData != Entity) {
			return;
		}
		Finisher(_entityBase, _success);
	}
	
	/// <summary>
	/// A failed or cancelled placement returns to Shopping and restarts the hints. On success it
	/// can retarget the owner to the new object, then loops if still below the target, or ends and
	/// lets the tutorial continue.
	/// </summary>
	private void Finisher(EntityBase _target, bool _success) {
		ShowPosition(false);

		if (!_success) {
            Debug.Log("It was cancelled! Damn it!");
			state = State.Shopping;
			UpdateStage();
		} else {
			if (AutoTarget) {
				Owner.Targets.Clear();
				Owner.Targets.Add(_target);
			}
			
			if (CanBuy()) {
				state = State.Shopping;
				UpdateStage();
			} else {
				state = State.End;
				TryContinue();
			}
		}
	}
	
	/// <summary>
	/// No marker means no preferred position, so there is nothing to show.
	/// </summary>
	private void ShowPosition(bool _isVisible) {
		if (preferedPositionTrans == null)
			return;
		
		if (_isVisible) {
			// The child-count check keeps at most one ghost under the marker.
			if (preferedPositionTrans.childCount > 0)
				return;
			
			// The ghost is the entity prefab with its views initialized without an entity,
			// animation and particle emission turned off, and sprites faded to 0.2 alpha.
			GameObject go = Instantiate(Entity.prefab);
			foreach (IEntityView view in go.GetComponentsInChildren<IEntityView>())
				view.Init(null, Entity);
			
			Transform goTrans = go.transform;
			goTrans.SetParent(preferedPositionTrans, false);
			goTrans.localPosition = Vector3.zero;
			
			Animator animator = go.GetComponentInChildren<Animator>();
			if (animator != null)
				animator.enabled = false;
			
			ParticleSystem[] particleSystems = go.GetComponentsInChildren<ParticleSystem>(true);
			foreach (ParticleSystem system in particleSystems)
				system.enableEmission = false;
			
			SpriteRenderer[] spriteRenderers = go.GetComponentsInChildren<SpriteRenderer>(true);
			foreach (SpriteRenderer spriteRenderer in spriteRenderers)
			{
				Color color = spriteRenderer.color;
				color.a = 0.2f;
				spriteRenderer.color = color;
			}
			
		} else {
			if (preferedPositionTrans.childCount > 0)
				Destroy(preferedPositionTrans.GetChild(0).gameObject);
		}
	}

    /// <summary>
    /// Blocks drag cancellation by clearing _isAllowed whenever the current camera restrictions
    /// include Drag.
    /// </summary>
    private void NotAllowed(ref bool _isAllowed, bool _isFailed) {
        if ((GameCamera.GetRestrictions() & GameCamera.Restrictions.Drag) > 0) {
            _isAllowed = false;
        }
    }
	
	private enum State {
		WaitForAvailable, Shopping, Placing, End
	}
}
