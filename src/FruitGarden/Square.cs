/*
 * Models one board cell holding up to three stacked items (bottom, middle, cover) and four edge
 * items indexed 0 up, 1 down, 2 left, 3 right. SetPosition places the cell from its row and column
 * and picks its sprite. Neighbors always come from LevelManager.Instance, and the passability
 * checks use them to test walls on both sides of an edge. Matching flood-fills same-colour
 * MatchItems along one axis into lists from a pool that all squares share and the first Awake
 * creates. Crash calls route damage to the right layer and raise one of two static events with the
 * score earned.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using LuaFramework;
using UnityEngine;

namespace FruitGarden
{
	public class Square : MonoBehaviour, IComparable<Square>
	{
		/// <summary>
		/// A cell is 51.2 units on each side, divided by 100 in SetPosition to 0.512 world units;
		/// the same 0.512 step appears in the Get*Pos helpers and TransferTo.
		/// </summary>
		public const float SCALE_HEIGHT = 51.2f;

		public const float SCALE_WIDTH = 51.2f;

		/// <summary>
		/// Local scale applied to every square in OnInitialize.
		/// </summary>
		public const float SCALE_FACTOR = 0.4f;

		/// <summary>
		/// Raised from OnInternalCrash with the square, its score and the crash type, only when the
		/// score is above zero.
		/// </summary>
		public static SquareEvent OnSquareInterCrash;

		/// <summary>
		/// Raised from OnExternalCrash in the same way.
		/// </summary>
		public static SquareEvent OnSquareExterCrash;

		private CoverItem _coverItem;

		private MiddleItem _middleItem;

		private BottomItem _bottomItem;

		/// <summary>
		/// Edge items: index 0 sits above the cell, 1 below, 2 left and 3 right, as the offsets in
		/// AddOutItem place them.
		/// </summary>
		private OutItem[] _outItems = new OutItem[4];

		/// <summary>
		/// Sorting order read in Awake and restored by ResetOrder.
		/// </summary>
		private int originalOrder;

		/// <summary>
		/// Set to true by AddItem and TransferTo.
		/// </summary>
		public bool dirty;

		/// <summary>
		/// Scratch map reused by FindMatchAround for one axis at a time; its keys are insertion
		/// order.
		/// </summary>
		private Dictionary<int, Square> map = new Dictionary<int, Square>();

		private SquareLighting squareLighting;

		private int _row;

		private int _col;

		/// <summary>
		/// One pool shared by all squares, created by the first Awake that finds it null;
		/// FindMatchAround returns its lists from here.
		/// </summary>
		public static ObjectPool<List<Square>> SquareListPool;

		public CoverItem CoverItem
		{
			get
			{
				return this._coverItem;
			}
			set
			{
				this._coverItem = value;
			}
		}

		public MiddleItem MiddleItem
		{
			get
			{
				return this._middleItem;
			}
			set
			{
				this._middleItem = value;
			}
		}

		public BottomItem BottomItem
		{
			get
			{
				return this._bottomItem;
			}
			set
			{
				this._bottomItem = value;
			}
		}

		public OutItem[] OutItems
		{
			get
			{
				return this._outItems;
			}
		}

		public bool Interactable { get; set; }

		public int row
		{
			get
			{
				return this._row;
			}
			set
			{
				this._row = value;
			}
		}

		public int col
		{
			get
			{
				return this._col;
			}
			set
			{
				this._col = value;
			}
		}

		public SpriteRenderer squareRender;

		public Sprite[] sprites;

		/// <summary>
		/// Every square starts interactable.
		/// </summary>
		public Square()
		{
			this.Interactable = true;
		}

		static Square()
		{
			Square.OnSquareInterCrash = new SquareEvent();
			Square.OnSquareExterCrash = new SquareEvent();
		}

		protected void Awake()
		{
			// Captured before any SetOrder call so ResetOrder can restore it.
			this.originalOrder = this.squareRender.sortingOrder;
			if (Square.SquareListPool == null)
			{
				ObjectPoolManager manager = AppFacade.Instance.GetManager<ObjectPoolManager>("ObjectPoolManager");
				// Both callbacks given to CreatePool clear the list through OnSquareListGet.
				Square.SquareListPool = manager.CreatePool<List<Square>>(delegate(List<Square> squares)
				{
					this.OnSquareListGet(squares);
				}, delegate(List<Square> squares)
				{
					this.OnSquareListGet(squares);
				});
			}
			// Expects a child at renders/highlighting that carries a SquareLighting.
			this.squareLighting = base.transform.Find("renders/highlighting").GetComponent<SquareLighting>();
		}

		public void OnSquareListGet(List<Square> squareList)
		{
			if (squareList == null)
			{
				return;
			}
			squareList.Clear();
		}

		public virtual void OnInitialize()
		{
			// Checkerboard: an even row + col uses sprites[0] and an odd one uses sprites[1], so
			// (0,0) gets 0 and (0,1) gets 1.
			if ((this._row + this._col) % 2 == 0)
			{
				this.squareRender.sprite = this.sprites[0];
			}
			else
			{
				this.squareRender.sprite = this.sprites[1];
			}
			base.transform.localScale = Vector2.one * SCALE_FACTOR;
		}

		public void SetPosition(int row, int col, Vector3 StarPos)
		{
			this._row = row;
			this._col = col;
			// Columns go right and rows go down from StarPos; row 2, col 3 from the origin lands
			// at (1.536, -1.024, 0).
			base.transform.localPosition = new Vector3(StarPos.x + col * SCALE_WIDTH / 100f, StarPos.y - row * SCALE_HEIGHT / 100f, 0f);
			this.OnInitialize();
		}

		/// <summary>
		/// Updates the bottom, cover and middle items in that order; out items are not updated
		/// here.
		/// </summary>
		public void OnUpdate()
		{
			if (this._bottomItem != null)
			{
				this._bottomItem.OnUpdate();
			}
			if (this._coverItem != null)
			{
				this._coverItem.OnUpdate();
			}
			if (this._middleItem != null)
			{
				this._middleItem.OnUpdate();
			}
		}

		public void OnSelected()
		{
		}

		public void OnDeSelected()
		{
		}

		public bool HaveInternalItem()
		{
			return this._middleItem != null || this._coverItem != null || this._bottomItem != null;
		}

		/// <summary>
		/// True when the cell has no middle item, or its middle item's id is 11 or 13.
		/// </summary>
		public bool HasUnDestoryItem()
		{
			return this._middleItem == null || this._middleItem.baseData.id == 11 || this._middleItem.baseData.id == 13;
		}

		/// <summary>
		/// Turns the cell into a road tile. Dir 0 to 3 uses sprites[2] and dir 4 and above uses
		/// sprites[3], while the switch sets the z rotation and flips; for example, dir 5 is 90
		/// degrees with flipY. A dir outside 0 to 11 keeps z at 0 and the current flips. The colour
		/// is reset to white in every case.
		/// </summary>
		public void SetAsRoad(int dir)
		{
			float z = 0f;
			if (dir < 4)
			{
				this.squareRender.sprite = this.sprites[2];
			}
			else
			{
				this.squareRender.sprite = this.sprites[3];
			}
			switch (dir)
			{
			case 0:
				z = 90f;
				this.squareRender.flipX = false;
				this.squareRender.flipY = false;
				break;
			case 1:
				z = 270f;
				this.squareRender.flipX = false;
				this.squareRender.flipY = false;
				break;
			case 2:
				z = 180f;
				this.squareRender.flipX = false;
				this.squareRender.flipY = false;
				break;
			case 3:
				z = 0f;
				this.squareRender.flipX = false;
				this.squareRender.flipY = false;
				break;
			case 4:
				z = 90f;
				this.squareRender.flipX = false;
				this.squareRender.flipY = false;
				break;
			case 5:
				z = 90f;
				this.squareRender.flipX = false;
				this.squareRender.flipY = true;
				break;
			case 6:
				z = 270f;
				this.squareRender.flipX = false;
				this.squareRender.flipY = true;
				break;
			case 7:
				z = 270f;
				this.squareRender.flipX = false;
				this.squareRender.flipY = false;
				break;
			case 8:
				z = 0f;
				this.squareRender.flipX = true;
				this.squareRender.flipY = false;
				break;
			case 9:
				z = 180f;
				this.squareRender.flipX = false;
				this.squareRender.flipY = false;
				break;
			case 10:
				z = 0f;
				this.squareRender.flipX = false;
				this.squareRender.flipY = false;
				break;
			case 11:
				z = 180f;
				this.squareRender.flipX = true;
				this.squareRender.flipY = false;
				break;
			}
			this.squareRender.color = Color.white;
			base.transform.localRotation = Quaternion.Euler(Vector3.forward * z);
		}

		public void DestroyMiddleItem()
		{
			if (this._middleItem != null)
			{
				this._middleItem.Destroy(true);
			}
		}

		/// <summary>
		/// Both cells need a switchable middle item and no cover item, and the edge between them
		/// must be open from both sides. CanBeCross(Square) returns false for any square that is
		/// not a direct up, down, left or right neighbor, so only adjacent cells can switch.
		/// </summary>
		public bool CanSwitchWith(Square target)
		{
			if (this._middleItem == null || target._middleItem == null)
			{
				return false;
			}
			if (!this._middleItem.CanSwitch || !target._middleItem.CanSwitch)
			{
				return false;
			}
			if (this._coverItem != null || target._coverItem != null)
			{
				return false;
			}
			if (!this.CanBeCross(target) || !target.CanBeCross(this))
			{
				return false;
			}
			return true;
		}

		public bool SwitchWith(Square target)
		{
			// Both moves start only after the check passes; the target side's move gets an extra
			// true argument.
			if (this.CanSwitchWith(target))
			{
				this._middleItem.SwitchTo(target);
				target._middleItem.SwitchTo(this, true);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Moves both middle items back without the checks SwitchWith makes, so both must still
		/// exist.
		/// </summary>
		public void ReSwitchWith(Square target)
		{
			this._middleItem.ReSwitchTo(target);
			target._middleItem.ReSwitchTo(this, true);
		}

		/// <summary>
		/// Drops this cell's reference to its middle item only when the item accepts the fall; on
		/// refusal the cell keeps it.
		/// </summary>
		public bool FallTo(Square target, FallInfo info)
		{
			if (this._middleItem == null || target == null)
			{
				return false;
			}
			if (this._middleItem.FallTo(target, info))
			{
				this._middleItem = null;
				return true;
			}
			return false;
		}

		/// <summary>
		/// An empty cell is not fixed and a locking cover fixes the item; otherwise the item is
		/// fixed when it cannot fall.
		/// </summary>
		public bool HaveFixedItem()
		{
			if (this._middleItem == null)
			{
				return false;
			}
			if (this._coverItem != null && this._coverItem.CanLock)
			{
				return true;
			}
			if (this._middleItem != null && this._middleItem.canFall)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// The mirror of HaveFixedItem for a non-empty cell: true only for an item that can fall
		/// and has no locking cover.
		/// </summary>
		public bool HaveFallableItem()
		{
			if (this._middleItem == null || !this._middleItem.canFall)
			{
				return false;
			}
			if (this._coverItem != null && this._coverItem.CanLock)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// An empty cell can be filled when at least one of the up, up-left and up-right routes
		/// into it is open.
		/// </summary>
		public bool CanBeFalled()
		{
			if (this._middleItem == null && (this.CanBeCross(Direction.UP) || this.CanBeCross(Direction.LEFT_UP) || this.CanBeCross(Direction.RIGHT_UP)))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Maps target to the edge direction it lies in, checking the up neighbor first.
		/// </summary>
		public bool CanBeCross(Square target)
		{
			if (target == LevelManager.Instance.GetUpNeighbor(this))
			{
				return this.CanBeCross(Direction.UP);
			}
			if (target == LevelManager.Instance.GetBottomNeighbor(this))
			{
				return this.CanBeCross(Direction.DOWN);
			}
			if (target == LevelManager.Instance.GetLeftNeighbor(this))
			{
				return this.CanBeCross(Direction.LEFT);
			}
			if (target == LevelManager.Instance.GetRightNeighbor(this))
			{
				return this.CanBeCross(Direction.RIGHT);
			}
			return false;
		}

		/// <summary>
		/// An edge is closed when either side has a locking out item; for UP, that is this cell's
		/// slot 0 or the upper neighbor's slot 1. Missing neighbors count as open, and directions
		/// not handled fall through to true.
		/// </summary>
		public bool CanBeCross(Direction dir)
		{
			switch (dir)
			{
			case Direction.UP:
			{
				Square upNeighbor = LevelManager.Instance.GetUpNeighbor(this);
				if (this._outItems[0] != null && this._outItems[0].canLock)
				{
					return false;
				}
				if (upNeighbor != null && upNeighbor._outItems[1] != null && upNeighbor._outItems[1].canLock)
				{
					return false;
				}
				break;
			}
			case Direction.DOWN:
			{
				Square bottomNeighbor = LevelManager.Instance.GetBottomNeighbor(this);
				if (this._outItems[1] != null && this._outItems[1].canLock)
				{
					return false;
				}
				if (bottomNeighbor != null && bottomNeighbor._outItems[0] != null && bottomNeighbor._outItems[0].canLock)
				{
					return false;
				}
				break;
			}
			case Direction.LEFT:
			{
				Square leftNeighbor = LevelManager.Instance.GetLeftNeighbor(this);
				if (this._outItems[2] != null && this._outItems[2].canLock)
				{
					return false;
				}
				if (leftNeighbor != null && leftNeighbor._outItems[3] != null && leftNeighbor._outItems[3].canLock)
				{
					return false;
				}
				break;
			}
			case Direction.RIGHT:
			{
				Square rightNeighbor = LevelManager.Instance.GetRightNeighbor(this);
				if (this._outItems[3] != null && this._outItems[3].canLock)
				{
					return false;
				}
				if (rightNeighbor != null && rightNeighbor._outItems[2] != null && rightNeighbor._outItems[2].canLock)
				{
					return false;
				}
				break;
			}
			// A diagonal is refused only when one of this cell's own edges toward the corner is
			// walled and the route round the other side is walled too. If the up edge is walled,
			// the left edge or the left neighbor's up edge must also be walled. If only the left
			// edge is walled, the up neighbor's left edge must be (its slot 2 or the up-left
			// neighbor's slot 3). With only the up edge walled, the route via the left stays open
			// and the result is true.
			case Direction.LEFT_UP:
			{
				Square upNeighbor = LevelManager.Instance.GetUpNeighbor(this);
				Square leftNeighbor = LevelManager.Instance.GetLeftNeighbor(this);
				Square lUNeighbor = LevelManager.Instance.GetLUNeighbor(this);
				if (this.OutItemCanLock(0) || (upNeighbor != null && upNeighbor.OutItemCanLock(1)))
				{
					if (this.OutItemCanLock(2) || (leftNeighbor != null && leftNeighbor.OutItemCanLock(3)))
					{
						return false;
					}
					if ((leftNeighbor != null && leftNeighbor.OutItemCanLock(0)) || (lUNeighbor != null && lUNeighbor.OutItemCanLock(1)))
					{
						return false;
					}
				}
				else if (this.OutItemCanLock(2) || (leftNeighbor != null && leftNeighbor.OutItemCanLock(3)))
				{
					if ((upNeighbor != null && upNeighbor.OutItemCanLock(2)) || (lUNeighbor != null && lUNeighbor.OutItemCanLock(3)))
					{
						return false;
					}
				}
				break;
			}
			// Same rule as LEFT_UP with the lower edge in place of the upper one.
			case Direction.LEFT_DOWN:
			{
				Square bottomNeighbor = LevelManager.Instance.GetBottomNeighbor(this);
				Square leftNeighbor = LevelManager.Instance.GetLeftNeighbor(this);
				Square lBNeighbor = LevelManager.Instance.GetLBNeighbor(this);
				if (this.OutItemCanLock(1) || (bottomNeighbor != null && bottomNeighbor.OutItemCanLock(0)))
				{
					if (this.OutItemCanLock(2) || (leftNeighbor != null && leftNeighbor.OutItemCanLock(3)))
					{
						return false;
					}
					if ((leftNeighbor != null && leftNeighbor.OutItemCanLock(1)) || (lBNeighbor != null && lBNeighbor.OutItemCanLock(0)))
					{
						return false;
					}
				}
				else if (this.OutItemCanLock(2) || (leftNeighbor != null && leftNeighbor.OutItemCanLock(3)))
				{
					if ((bottomNeighbor != null && bottomNeighbor.OutItemCanLock(2)) || (lBNeighbor != null && lBNeighbor.OutItemCanLock(3)))
					{
						return false;
					}
				}
				break;
			}
			// Same rule as LEFT_UP with the right edge in place of the left one.
			case Direction.RIGHT_UP:
			{
				Square upNeighbor = LevelManager.Instance.GetUpNeighbor(this);
				Square rightNeighbor = LevelManager.Instance.GetRightNeighbor(this);
				Square rUNeighbor = LevelManager.Instance.GetRUNeighbor(this);
				if (this.OutItemCanLock(0) || (upNeighbor != null && upNeighbor.OutItemCanLock(1)))
				{
					if (this.OutItemCanLock(3) || (rightNeighbor != null && rightNeighbor.OutItemCanLock(2)))
					{
						return false;
					}
					if ((rightNeighbor != null && rightNeighbor.OutItemCanLock(0)) || (rUNeighbor != null && rUNeighbor.OutItemCanLock(1)))
					{
						return false;
					}
				}
				else if (this.OutItemCanLock(3) || (rightNeighbor != null && rightNeighbor.OutItemCanLock(2)))
				{
					if ((upNeighbor != null && upNeighbor.OutItemCanLock(3)) || (rUNeighbor != null && rUNeighbor.OutItemCanLock(2)))
					{
						return false;
					}
				}
				break;
			}
			// Same rule as LEFT_UP for the lower and right edges.
			case Direction.RIGHT_DOWN:
			{
				Square bottomNeighbor = LevelManager.Instance.GetBottomNeighbor(this);
				Square rightNeighbor = LevelManager.Instance.GetRightNeighbor(this);
				Square rBNeighbor = LevelManager.Instance.GetRBNeighbor(this);
				if (this.OutItemCanLock(1) || (bottomNeighbor != null && bottomNeighbor.OutItemCanLock(0)))
				{
					if (this.OutItemCanLock(3) || (rightNeighbor != null && rightNeighbor.OutItemCanLock(2)))
					{
						return false;
					}
					if ((rightNeighbor != null && rightNeighbor.OutItemCanLock(1)) || (rBNeighbor != null && rBNeighbor.OutItemCanLock(0)))
					{
						return false;
					}
				}
				else if (this.OutItemCanLock(3) || (rightNeighbor != null && rightNeighbor.OutItemCanLock(2)))
				{
					if ((bottomNeighbor != null && bottomNeighbor.OutItemCanLock(3)) || (rBNeighbor != null && rBNeighbor.OutItemCanLock(2)))
					{
						return false;
					}
				}
				break;
			}
			}
			return true;
		}

		/// <summary>
		/// Out-of-range indexes and empty slots count as not locking.
		/// </summary>
		public bool OutItemCanLock(int dir)
		{
			if (dir < 0 || dir >= 4)
			{
				return false;
			}
			if (this._outItems[dir] != null)
			{
				return this._outItems[dir].canLock;
			}
			return false;
		}

		/// <summary>
		/// Collects matches through this cell in a list taken from SquareListPool. Unless
		/// separating excludes it, the vertical run is searched first and then the horizontal one.
		/// Each run of at least matchs cells joins the list, with this cell added once though it
		/// sits in both. Every visited cell is recorded in GlobalMap even when its run is too
		/// short. For example, a vertical run of 2 and a horizontal run of 3 give the 3 horizontal
		/// cells, while GlobalMap gains all 4.
		/// </summary>
		public List<Square> FindMatchAround(FindSeparating separating = FindSeparating.NONE, int matchs = 3, Dictionary<int, Square> GlobalMap = null)
		{
			if (GlobalMap == null)
			{
				GlobalMap = new Dictionary<int, Square>();
			}
			List<Square> list = Square.SquareListPool.Get();
			this.map.Clear();
			// Returns the empty pooled list when the middle item is missing or is not a MatchItem.
			if (this._middleItem == null || !(this._middleItem is MatchItem))
			{
				return list;
			}
			if (separating != FindSeparating.HORIZONTAL)
			{
				this.FindMoreMatch(FindSeparating.VERTICAL, this._middleItem.color, this.map, GlobalMap);
			}
			foreach (Square square in this.map.Values)
			{
				if (!GlobalMap.ContainsValue(square))
				{
					// GlobalMap keys are just its count at insertion; ContainsValue keeps each
					// square in it once.
					GlobalMap.Add(GlobalMap.Count, square);
				}
			}
			if (this.map.Count >= matchs)
			{
				foreach (Square square in this.map.Values)
				{
					if (!list.Contains(square))
					{
						list.Add(square);
					}
				}
			}
			this.map.Clear();
			if (separating != FindSeparating.VERTICAL)
			{
				this.FindMoreMatch(FindSeparating.HORIZONTAL, this._middleItem.color, this.map, GlobalMap);
			}
			foreach (Square square in this.map.Values)
			{
				if (!GlobalMap.ContainsValue(square))
				{
					GlobalMap.Add(GlobalMap.Count, square);
				}
			}
			if (this.map.Count >= matchs)
			{
				foreach (Square square in this.map.Values)
				{
					if (!list.Contains(square))
					{
						list.Add(square);
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Flood fill along one axis. A cell joins map when its middle item is a MatchItem of the
		/// given colour and it is not already there; then both neighbors on that axis are tried.
		/// The membership check stops the walk from bouncing back, and any empty or different cell
		/// ends the run in that direction.
		/// </summary>
		private void FindMoreMatch(FindSeparating separating, int color, Dictionary<int, Square> map, Dictionary<int, Square> GlobalMap = null)
		{
			if (GlobalMap == null)
			{
				GlobalMap = new Dictionary<int, Square>();
			}
			if (this._middleItem == null)
			{
				return;
			}
			if (this._middleItem is MatchItem && (this._middleItem as MatchItem).color == color && !map.ContainsValue(this))
			{
				map.Add(map.Count, this);
				Square square = null;
				if (separating == FindSeparating.HORIZONTAL)
				{
					square = LevelManager.Instance.GetLeftNeighbor(this);
					if (square != null)
					{
						square.FindMoreMatch(separating, color, map, GlobalMap);
					}
					square = LevelManager.Instance.GetRightNeighbor(this);
					if (square != null)
					{
						square.FindMoreMatch(separating, color, map, GlobalMap);
					}
				}
				else if (separating == FindSeparating.VERTICAL)
				{
					square = LevelManager.Instance.GetUpNeighbor(this);
					if (square != null)
					{
						square.FindMoreMatch(separating, color, map, GlobalMap);
					}
					square = LevelManager.Instance.GetBottomNeighbor(this);
					if (square != null)
					{
						square.FindMoreMatch(separating, color, map, GlobalMap);
					}
				}
			}
		}

		/// <summary>
		/// Marks the cell dirty even when the item matches no layer, then dispatches by type in the
		/// order bottom, middle, cover, out; an unknown type returns false.
		/// </summary>
		public bool AddItem(Item item)
		{
			this.dirty = true;
			if (item is BottomItem)
			{
				return this.AddBottomItem(item as BottomItem);
			}
			if (item is MiddleItem)
			{
				return this.AddMiddleItem(item as MiddleItem);
			}
			if (item is CoverItem)
			{
				return this.AddCoverItem(item as CoverItem);
			}
			if (item is OutItem)
			{
				return this.AddOutItem(item as OutItem);
			}
			return false;
		}

		public bool AddBottomItem(BottomItem item)
		{
			if (item == null)
			{
				return false;
			}
			// A replaced bottom item's GameObject is destroyed before the new one is attached.
			if (this._bottomItem != null)
			{
				UnityEngine.Object.Destroy(this._bottomItem.gameObject);
				this._bottomItem = null;
			}
			this._bottomItem = item;
			item.square = this;
			item.transform.position = base.transform.position;
			item.Refresh();
			return true;
		}

		public bool AddMiddleItem(MiddleItem item)
		{
			if (item == null)
			{
				return false;
			}
			if (this._middleItem != null)
			{
				UnityEngine.Object.Destroy(this._middleItem.gameObject);
				this._middleItem = null;
			}
			this._middleItem = item;
			// The item gets its square and snaps to the cell centre before Refresh.
			item.square = this;
			item.transform.position = base.transform.position;
			item.Refresh();
			return true;
		}

		public bool AddCoverItem(CoverItem item)
		{
			if (this._coverItem != null)
			{
				UnityEngine.Object.Destroy(this._coverItem.gameObject);
				this._coverItem = null;
			}
			this._coverItem = item;
			item.square = this;
			item.transform.position = base.transform.position;
			item.Refresh();
			return true;
		}

		/// <summary>
		/// Places the item in slot outData.direction, which must be 0 to 3, destroying any item
		/// already there. It then offsets the item 0.26 units toward that edge; direction 2, for
		/// example, sits 0.26 to the left of centre.
		/// </summary>
		public bool AddOutItem(OutItem item)
		{
			OutItemData outData = item.outData;
			if (this._outItems[outData.direction] != null)
			{
				UnityEngine.Object.Destroy(this._outItems[outData.direction].gameObject);
				this._outItems[outData.direction] = null;
			}
			this._outItems[outData.direction] = item;
			item.square = this;
			float offsetX = 0f;
			float offsetY = 0f;
			switch (outData.direction)
			{
			case 0:
				offsetX = 0f;
				offsetY = 0.26f;
				break;
			case 1:
				offsetX = 0f;
				offsetY = -0.26f;
				break;
			case 2:
				offsetX = -0.26f;
				offsetY = 0f;
				break;
			case 3:
				offsetX = 0.26f;
				offsetY = 0f;
				break;
			}
			item.transform.position = base.transform.position + new Vector3(offsetX, offsetY, 0f);
			item.Refresh();
			return true;
		}

		public void RemoveMiddleItem()
		{
			if (!(this._middleItem == null))
			{
				UnityEngine.Object.Destroy(this._middleItem.gameObject);
				this._middleItem = null;
			}
		}

		public void RemoveBottomItem()
		{
			if (!(this._bottomItem == null))
			{
				UnityEngine.Object.Destroy(this._bottomItem.gameObject);
				this._bottomItem = null;
			}
		}

		public void RemoveCoverItem()
		{
			if (!(this._coverItem == null))
			{
				UnityEngine.Object.Destroy(this._coverItem.gameObject);
				this._coverItem = null;
			}
		}

		/// <summary>
		/// A cover item takes an outside crash alone; the middle item is tried only when there is
		/// no cover. The score is the crushed item's ItemInfos score, and the event fires only when
		/// it is above zero.
		/// </summary>
		public void OnExternalCrash(CrashType type)
		{
			int score = 0;
			if (this._coverItem != null)
			{
				if (this._coverItem.OnExternalCrush(type, null))
				{
					score += Data.ItemInfos[this._coverItem.baseData.id].score;
				}
			}
			else if (this._middleItem != null && this._middleItem.OnExternalCrush(type, null))
			{
				score += Data.ItemInfos[this._middleItem.baseData.id].score;
			}
			if (score > 0)
			{
				Square.OnSquareExterCrash.Invoke(this, score, type);
			}
		}

		/// <summary>
		/// A cover item absorbs the crash and shields the layers below. Otherwise the bottom item
		/// is crushed only when the middle slot is empty, holds a MatchItem or holds id 8; then the
		/// middle item is tried with es passed on, while bottom and cover always get true. Each
		/// score is weighted by Util.GetSocreWeight and rounded. A FloorItem or MatchItem of kinds
		/// 0 also adds its base score times the current combo.
		/// </summary>
		public void OnInternalCrash(CrashType type = CrashType.MATCH, Item item = null, bool es = true)
		{
			int score = 0;
			int currentCombo = LevelManager.Instance.gameData.currentCombo;
			float socreWeight = Util.GetSocreWeight(type);
			if (this._coverItem != null)
			{
				if (this._coverItem.OnInternalCrush(type, item, true))
				{
					int coverScore = Data.ItemInfos[this._coverItem.baseData.id].score;
					score += Mathf.RoundToInt(coverScore * socreWeight);
				}
			}
			else
			{
				if ((this._middleItem == null || this._middleItem is MatchItem || this._middleItem.baseData.id == 8) && this._bottomItem != null && this._bottomItem.OnInternalCrush(type, item, true))
				{
					int bottomScore = Data.ItemInfos[this._bottomItem.baseData.id].score;
					score += Mathf.RoundToInt(bottomScore * socreWeight);
					if (this._bottomItem is FloorItem && this._bottomItem.kinds == 0)
					{
						score += bottomScore * currentCombo;
					}
				}
				if (this._middleItem != null && this._middleItem.OnInternalCrush(type, item, es))
				{
					// Example: middle score 10, weight 1.5 and combo 2 on a MatchItem of kinds 0
					// give 15 + 20 = 35.
					int middleScore = Data.ItemInfos[this._middleItem.baseData.id].score;
					score += Mathf.RoundToInt(middleScore * socreWeight);
					if (this._middleItem is MatchItem && this._middleItem.kinds == 0)
					{
						score += middleScore * currentCombo;
					}
				}
			}
			if (score > 0)
			{
				Square.OnSquareInterCrash.Invoke(this, score, type);
			}
		}

		/// <summary>
		/// Point one cell above the centre, used by TransferTo as a starting place for entering
		/// items.
		/// </summary>
		public Vector3 GetUpPos()
		{
			return base.transform.position + Vector3.up * 0.512f;
		}

		public Vector3 GetBottomPos()
		{
			return base.transform.position + Vector3.down * 0.512f;
		}

		public Vector3 GetLeftPos()
		{
			return base.transform.position + Vector3.left * 0.512f;
		}

		public Vector3 GetRightPos()
		{
			return base.transform.position + Vector3.right * 0.512f;
		}

		/// <summary>
		/// Animates items passing into this cell from source through a linked edge. When both
		/// directions are given, copies of the items held here are built at source, slide one cell
		/// out in exitDir over 0.5 s after a 0.15 s delay, and are then destroyed. This cell's own
		/// items are moved to the neighboring position opposite enterDir, and every layer then
		/// plays MoveToSquare. Without directions only the animation plays.
		/// </summary>
		public void TransferTo(Square source, int exitDir = -1, int enterDir = -1)
		{
			this.dirty = true;
			if (this._middleItem == null && this._bottomItem == null && this._coverItem == null)
			{
				return;
			}
			if (exitDir != -1 && enterDir != -1)
			{
				List<Item> list = new List<Item>();
				Vector3 exitPos = Vector3.zero;
				if (this._bottomItem != null)
				{
					Item item = ItemFactory.Instance.CreateItem(this._bottomItem.baseData);
					item.transform.position = source.transform.position;
					// All copies start at source, so exitPos ends as the source centre whichever
					// layers exist.
					exitPos = item.transform.position;
					list.Add(item);
				}
				if (this._middleItem != null)
				{
					Item item = ItemFactory.Instance.CreateItem(this._middleItem.baseData);
					item.transform.position = source.transform.position;
					exitPos = item.transform.position;
					list.Add(item);
				}
				if (this._coverItem != null)
				{
					Item item = ItemFactory.Instance.CreateItem(this._coverItem.baseData);
					item.transform.position = source.transform.position;
					exitPos = item.transform.position;
					list.Add(item);
				}
				switch (exitDir)
				{
				case 0:
					exitPos += Vector3.up * 0.512f;
					break;
				case 1:
					exitPos += Vector3.down * 0.512f;
					break;
				case 2:
					exitPos += Vector3.left * 0.512f;
					break;
				case 3:
					exitPos += Vector3.right * 0.512f;
					break;
				}
				for (int i = 0; i < list.Count; i++)
				{
					Item item = list[i];
					item.transform.DOMove(exitPos, 0.5f).SetDelay(0.15f).SetEase(Ease.OutBack)
						.OnComplete(delegate
						{
							UnityEngine.Object.Destroy(item.gameObject);
						});
				}
				switch (enterDir)
				{
				// Enter 0 starts the items one cell below, 1 one cell above, 2 to the right and 3
				// to the left.
				case 0:
					this.SetItemPostion(this.GetBottomPos());
					break;
				case 1:
					this.SetItemPostion(this.GetUpPos());
					break;
				case 2:
					this.SetItemPostion(this.GetRightPos());
					break;
				case 3:
					this.SetItemPostion(this.GetLeftPos());
					break;
				}
			}
			this.PlayItemAnimation("MoveToSquare");
		}

		/// <summary>
		/// Each layer's own OnMoveFinished runs when its animation ends.
		/// </summary>
		public void PlayItemAnimation(string name)
		{
			if (this._bottomItem != null)
			{
				this._bottomItem.PlayAnimation(name, _bottomItem.OnMoveFinished);
			}
			if (this._middleItem != null)
			{
				this._middleItem.PlayAnimation(name, _middleItem.OnMoveFinished);
			}
			if (this._coverItem != null)
			{
				this._coverItem.PlayAnimation(name, _coverItem.OnMoveFinished);
			}
		}

		public void SetItemPostion(Vector3 postion)
		{
			if (this._bottomItem != null)
			{
				this._bottomItem.transform.position = postion;
			}
			if (this._middleItem != null)
			{
				this._middleItem.transform.position = postion;
			}
			if (this._coverItem != null)
			{
				this._coverItem.transform.position = postion;
			}
		}

		/// <summary>
		/// Selectable only with no cover item, Interactable set and a switchable middle item.
		/// </summary>
		public bool CanSelected()
		{
			if (this._coverItem != null)
			{
				return false;
			}
			if (!this.Interactable)
			{
				return false;
			}
			if (this._middleItem != null)
			{
				return this._middleItem.CanSwitch;
			}
			return false;
		}

		/// <summary>
		/// Adds order to the current sorting order rather than setting it, so two calls with 5
		/// raise it by 10; ResetOrder undoes this from the value read in Awake.
		/// </summary>
		public void SetOrder(int order)
		{
			this.squareRender.sortingOrder += order;
			if (this._middleItem != null)
			{
				this._middleItem.SetOrder(order);
			}
			if (this._bottomItem != null)
			{
				this._bottomItem.SetOrder(order);
			}
			if (this._coverItem != null)
			{
				this._coverItem.SetOrder(order);
			}
			for (int i = 0; i < this._outItems.Length; i++)
			{
				if (this._outItems[i] != null)
				{
					this._outItems[i].SetOrder(order);
				}
			}
		}

		/// <summary>
		/// Moves the cell sprite to the Guide layer and lets every item do the same; ResetGuide
		/// returns the sprite to Default.
		/// </summary>
		public void DoGuide()
		{
			this.squareRender.gameObject.layer = LayerMask.NameToLayer("Guide");
			if (this._middleItem != null)
			{
				this._middleItem.DoGuide();
			}
			if (this._bottomItem != null)
			{
				this._bottomItem.DoGuide();
			}
			if (this._coverItem != null)
			{
				this._coverItem.DoGuide();
			}
			for (int i = 0; i < this._outItems.Length; i++)
			{
				if (this._outItems[i] != null)
				{
					this._outItems[i].DoGuide();
				}
			}
		}

		public void ResetGuide()
		{
			this.squareRender.gameObject.layer = LayerMask.NameToLayer("Default");
			if (this._middleItem != null)
			{
				this._middleItem.ResetGuide();
			}
			if (this._bottomItem != null)
			{
				this._bottomItem.ResetGuide();
			}
			if (this._coverItem != null)
			{
				this._coverItem.ResetGuide();
			}
			for (int i = 0; i < this._outItems.Length; i++)
			{
				if (this._outItems[i] != null)
				{
					this._outItems[i].ResetGuide();
				}
			}
		}

		public void ResetOrder()
		{
			this.squareRender.sortingOrder = this.originalOrder;
			if (this._middleItem != null)
			{
				this._middleItem.ResetOrder();
			}
			if (this._bottomItem != null)
			{
				this._bottomItem.ResetOrder();
			}
			if (this._coverItem != null)
			{
				this._coverItem.ResetOrder();
			}
			for (int i = 0; i < this._outItems.Length; i++)
			{
				if (this._outItems[i] != null)
				{
					this._outItems[i].ResetOrder();
				}
			}
		}

		/// <summary>
		/// Orders by column descending, then by row descending, so (row 1, col 3) comes before (row
		/// 5, col 2), and within a column lower cells come first.
		/// </summary>
		public int CompareTo(Square other)
		{
			if (this.col > other.col)
			{
				return -1;
			}
			if (this.col < other.col)
			{
				return 1;
			}
			if (this.row > other.row)
			{
				return -1;
			}
			if (this.row < other.row)
			{
				return 1;
			}
			return 0;
		}

		public void DoLighting()
		{
			if (!(this.squareLighting == null))
			{
				this.squareLighting.DoLighting();
			}
		}

		/// <summary>
		/// Fades the cell sprite out over 0.5 s and hides the middle and cover items; bottom and
		/// out items are left as they are.
		/// </summary>
		public void DoHide()
		{
			this.squareRender.DOFade(0f, 0.5f);
			if (this.MiddleItem != null)
			{
				this.MiddleItem.DoHide();
			}
			if (this.CoverItem != null)
			{
				this.CoverItem.DoHide();
			}
		}
	}
}
