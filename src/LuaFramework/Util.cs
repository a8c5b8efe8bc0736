/*
 * Static helpers for the match game: a score multiplier for each CrashType, a board texture that
 * is opaque where squares exist, and the random check that decides whether the newcomer offer page
 * shows. They share no state; the last one reads the purchase and cooldown values that InitScript
 * keeps.
 */
using System;
using FruitGarden;
using UnityEngine;

namespace LuaFramework
{
    public static class Util
    {
        //遮罩每格像素：格子间距 0.512，精灵 99.6 像素/单位
        private const int MASK_CELL = 51;

        //不同消除方式的得分倍数
        public static float GetSocreWeight(CrashType type)
        {
            switch (type)
            {
                case CrashType.STRIPE:
                case CrashType.SUDOKU:
                case CrashType.COLORFUL:
                    return 1.5f;
                case CrashType.STRIPE_AND_STRIPE:
                case CrashType.STRIPE_AND_SUDOKU:
                case CrashType.SUDOKU_AND_SUDOKU:
                    return 2f;
            }
            // Plain crashes and any type that is not listed score with weight 1.
            return 1f;
        }

        //有格子的地方不透明，第 0 行在图片顶部
        public static Texture2D CreateMaskTexture(Square[,] squares, int rows, int cols)
        {
            // Example: a 9 x 9 board gives a 459 x 459 texture.
            int width = cols * MASK_CELL;
            int height = rows * MASK_CELL;
            Texture2D tex = new Texture2D(width, height);
            // Pixels that are never set keep the default Color, which is transparent black, so
            // null squares stay see-through.
            Color[] pixels = new Color[width * height];
            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < cols; col++)
                {
                    if (squares[row, col] == null)
                    {
                        continue;
                    }
                    for (int y = 0; y < MASK_CELL; y++)
                    {
                        // SetPixels fills the texture from the bottom row up, so the row is
                        // flipped. With 9 rows, board row 0 starts at pixel row 8 * 51 = 408, the
                        // top band.
                        int line = ((rows - 1 - row) * MASK_CELL + y) * width + col * MASK_CELL;
                        for (int x = 0; x < MASK_CELL; x++)
                        {
                            pixels[line + x] = Color.white;
                        }
                    }
                }
            }
            tex.SetPixels(pixels);
            tex.Apply();
            return tex;
        }

        //新手礼包：未购买、冷却已过，按 percent 的概率弹出，弹出后一天内不再弹
        public static bool canShowHotSalePage(int percent)
        {
            if (InitScript.GetNewcomerPackageBuyed())
            {
                return false;
            }
            // The stored ticks are read as the earliest time the page may show again; this method
            // does not update them.
            if (DateTime.Now.Ticks < InitScript.GetNewcomerPackageShowTicks())
            {
                return false;
            }
            // Range(0, 100) on ints gives 0 to 99, so a percent of 30 passes on 30 of the 100
            // values, 0 never passes, and 100 or more always passes.
            if (UnityEngine.Random.Range(0, 100) >= percent)
            {
                return false;
            }
            return true;
        }
    }
}
