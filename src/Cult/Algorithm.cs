/*
 * Two in-place Fisher–Yates shuffles: one for arrays that can run several passes, and one for any
 * IList. Both change the collection they were given and return that same object.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


namespace Cult
{
    /// <summary>
    /// 汎用アルゴリズム集
    /// </summary>
    public class Algorithm
    {
        /// <summary>
        /// 配列のシャッフル操作
        /// </summary>
        public static T[] Shuffle<T>(T[] array, int times = 1)
        {
            // Pass t seeds its generator with this tick count plus t. Two calls in the same tick
            // on arrays of equal length therefore produce the same order.
            int seed = System.Environment.TickCount;
            for (int t = 0; t < times; t++)
            {
                System.Random random = new System.Random(seed + t);

                for (int i = array.Length - 1; i > 0; i--)
                {
                    // j falls in 0..i inclusive, so an element may stay in place. For i = 4,
                    // Next(5) returns 0–4.
                    int j = random.Next(i + 1);

                    T temp = array[j];
                    array[j] = array[i];
                    array[i] = temp;
                }
            }

            return array;
        }

        /// <summary>
        /// リストのシャッフル操作
        /// </summary>
        public static IList<T> Shuffle<T>(IList<T> list)
        {
            System.Random rnd = new System.Random();
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = rnd.Next(i + 1);

                T tmp = list[j];
                list[j] = list[i];
                list[i] = tmp;
            }

            return list;
        }
    }
}
