/*
 * Bundles a target Square, its BaseItemData and a list of squares into one object; the constructor
 * stores the three references as given.
 */
using System.Collections.Generic;

namespace FruitGarden
{
    /// <summary>
    /// 随机（生成数据）
    /// </summary>
    public class GenInfo
    {
        public Square target;
        public BaseItemData data;
        public List<Square> squarelist;

        public GenInfo(Square square, BaseItemData data, List<Square> squarelist)
        {
            target = square;
            this.data = data;
            this.squarelist = squarelist;
        }
    }
}
