/*
 * Data for a level's guide: board points for input and view, a page position and two URL strings.
 */
using System.Collections.Generic;

//x 为行，y 为列（界面位置时为坐标）
public class Point
{
    public int x;
    public int y;
}

public class LevelGuideData
{
    public List<Point> inputPoints;
    public List<Point> ViewPoints;
    public Point pagePoint;
    public string imageUrl;
    public string textUrl;
}
