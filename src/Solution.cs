/*
 * Describes a group of squares with direction and colour flags, a colour and a target square;
 * count is zero when squares is null.
 */
using System.Collections.Generic;
 
public class Solution
{    
	public bool vertical;
	public bool horizontal;
	public bool colorful;
	public int color;

	public FruitGarden.Square target;
    public List<FruitGarden.Square> squares;

	public int count{
		get{ 
			return squares != null ? squares.Count : 0;
		}
	}

}
