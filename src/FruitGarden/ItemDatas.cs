/*
 * Plain data for a level and for one play of it: LevelData holds what a level defines, with one
 * array per board layer and lists for edge items, portals, generators and targets, and GameData is
 * built from a LevelData to carry the moves left and the target counts that change during play.
 * Apart from constructors that copy values in, none of these classes has logic.
 */
using System.Collections.Generic;

namespace FruitGarden
{
    public class BaseItemData
    {
        public int id;
        public int color;
        /// <summary>
        /// hp starts at 1 and the parameterless constructor leaves it there, so an item made that
        /// way and never given hp has one hit point.
        /// </summary>
        public int hp = 1;

        public BaseItemData()
        {
        }

        /// <summary>
        /// Given only an id, an item gets colour 0 and hp 1; given an id and a colour, it gets hp
        /// 1.
        /// </summary>
        public BaseItemData(int id) : this(id, 0, 1)
        {
        }

        public BaseItemData(int id, int color) : this(id, color, 1)
        {
        }

        public BaseItemData(int id, int color, int hp)
        {
            this.id = id;
            this.color = color;
            this.hp = hp;
        }

        /// <summary>
        /// Copies the three values into a new object, so later changes to the copy leave data
        /// untouched.
        /// </summary>
        public BaseItemData(BaseItemData data) : this(data.id, data.color, data.hp)
        {
        }
    }

    //边缘物（栅栏、通道）：row, col 为所在格子，direction 为方向
    public class OutItemData : BaseItemData
    {
        public int row;
        public int col;
        public int direction;
    }

    public class RemainData
    {
        public int remain;
        public int id;
        public int color;

        public RemainData(int remain, int id, int color)
        {
            this.remain = remain;
            this.id = id;
            this.color = color;
        }
    }

    public class CollectData
    {
        public BaseItemData itemData;
        public int count;
    }

    public class GenData
    {
        public int Probability;
        public BaseItemData itemData;
    }

    public class GenSquareData
    {
        public int row;
        public int col;
        public bool useDefault;
        public List<GenData> genList;

        public GenSquareData()
        {
        }

        public GenSquareData(int row, int col)
        {
            this.row = row;
            this.col = col;
        }
    }

    //传送门：从 begin 格子落到 end 格子
    public class RelationData
    {
        public int beginRow;
        public int beginCol;
        public int endRow;
        public int endCol;
    }

    public class LevelData
    {
        public int level;
        public int maxRows;
        public int maxCols;
        public int moves;
        public int colorLimit;
        public int star1;
        public int star2;
        public int star3;
        /// <summary>
        /// The tests build squareFlag and the three item arrays row by row, one entry per square,
        /// with null where a layer has nothing on that square.
        /// </summary>
        public bool[] squareFlag;
        public BaseItemData[] bottomItems;
        public BaseItemData[] middleItems;
        public BaseItemData[] coverItems;
        public List<OutItemData> outItems;
        public List<RelationData> doorList;
        public List<OutItemData> exitList;
        /// <summary>
        /// roadList is the only list here that starts empty; the others stay null until something
        /// sets them.
        /// </summary>
        public List<List<OutItemData>> roadList = new List<List<OutItemData>>();
        public List<GenSquareData> genSquareList;
        public List<GenData> defaultGenList;
        public List<CollectData> targetList;
        public List<LevelGuideData> guideDataList;
    }

    public class GameData
    {
        public int remainStep;
        public int[] targetCount;
        public int totalScore;
        public int matchCombo;
        public int currentCombo;

        public GameData(LevelData data)
        {
            remainStep = data.moves;
            // targetList must be set, since its count sizes targetCount; each entry's count
            // becomes the starting amount, so targets of colour 5 × 10 and colour 4 × 12 give {10,
            // 12}, while score and combos start at 0.
            targetCount = new int[data.targetList.Count];
            for (int i = 0; i < targetCount.Length; i++)
            {
                targetCount[i] = data.targetList[i].count;
            }
        }
    }

    public class LevelInfo
    {
        public LevelData data;
        public int index;
        public int chapter;

        public LevelInfo(LevelData data, int index, int chapter)
        {
            this.data = data;
            this.index = index;
            this.chapter = chapter;
        }
    }

    public class FallInfo
    {
        public int Step;
        public Square Target;
        public bool IsDoor;

        public FallInfo(int step, Square target) : this(step, target, false)
        {
        }

        public FallInfo(int step, Square target, bool isDoor)
        {
            Step = step;
            Target = target;
            IsDoor = isDoor;
        }
    }
}
