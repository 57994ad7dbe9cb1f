/*
 * Extension helpers for lists and arrays: an in-place shuffle, copy-based append and remove for
 * arrays, and index-checked swaps. Add and RemoveAt never change the array passed in; they return
 * a new array or, when there is nothing to remove, the same instance, so callers must keep the
 * return value. Swap overloads report out-of-range indices by returning false rather than
 * throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Utilities
{
    public static class Extentions
    {
        /// <summary>
        /// Fisher–Yates shuffle: walking i down from the last index to 1, each element is swapped
        /// with a random position k in 0..i, so a 3-item list draws k from 0..2 and then 0..1; pass
        /// a shared Random to control the sequence.
        /// </summary>
        public static void Shuffle<T>(this List<T> list, Random r = null)
        {
            r = r ?? new Random();
            
            for (int i = list.Count - 1; i > 0; i--)
            {
                int k = r.Next(i + 1);
                T item = list[k];
                list[k] = list[i];
                list[i] = item;
            }
        }

        public static T[] Add<T>(this T[] arr, T item)
        {
            // A null or empty array yields a new single-element array holding item.
            if(arr == null || arr.Length == 0) return new T[] {item};

            var newArray = new T[arr.Length+1];
            Array.Copy(arr, newArray, arr.Length);
            newArray[arr.Length] = item;
            return newArray;
        }
        public static Array Add(this Array arr, object item)
        {
            var type = arr == null ? null : arr.GetType().GetElementType();
            var length = arr == null ? 0 : arr.Length;

            // With no usable element type, as for a null input, the one-element result is an
            // object[].
            if (arr == null || type == null || length == 0)
            {
                arr = Array.CreateInstance(type ?? typeof(object), 1);
                arr.SetValue(item, 0);
                return arr;
            }

            Array newArray = Array.CreateInstance(type, length + 1);
            Array.Copy(arr, newArray, length);
            newArray.SetValue(item, length);
            return newArray;
        }
        public static T[] RemoveAt<T>(this T[] arr, int index)
        {
            // A null array or an out-of-range index returns the input unchanged rather than
            // throwing.
            if (arr == null || index < 0 || index >= arr.Length) return arr;

            if(arr.Length == 1)
            {
                arr = new T[0];
                return arr;
            }

            T[] newArray = new T[arr.Length - 1];

            if (index == 0) 
            {
                Array.Copy(arr, 1, newArray, 0, newArray.Length);
            } 
            else if (index == arr.Length - 1) 
            {
                Array.Copy(arr, newArray, newArray.Length);
            } 
            else 
            {
                // Middle removal copies the part before index, then the part after it shifted left
                // by one; removing index 1 from [a, b, c, d] copies [a], then [c, d], giving [a,
                // c, d].
                Array.Copy(arr, 0, newArray, 0, index);
                Array.Copy(arr, index + 1, newArray, index, newArray.Length - index);
            }

            return newArray;
        }
        public static Array RemoveAt(this Array arr, int index)
        {
            var length = arr == null ? 0 : arr.Length;
            if (arr == null || index < 0 || index >= length) return arr;

            var type = arr.GetType().GetElementType();
            // A one-element array becomes an empty array of the same element type.
            if (arr.Length == 1 || type == null)
            {
                arr = Array.CreateInstance(type, 0);
                return arr;
            }

            Array newArray = Array.CreateInstance(type, length-1);

            if (index == 0)
            {
                Array.Copy(arr, 1, newArray, 0, newArray.Length);
            }
            else if (index == arr.Length - 1)
            {
                Array.Copy(arr, newArray, newArray.Length);
            }
            else 
            {
                Array.Copy(arr, 0, newArray, 0, index);
                Array.Copy(arr, index + 1, newArray, index, newArray.Length - index);
            }

            return newArray;
        }

        public static bool Swap(this Array arr, int index1, int index2)
        {
            var length = arr.GetLength(0);

            // Indices are checked against the first dimension; equal valid indices leave the array
            // unchanged and still return true.
            if (index1 < 0 || index1 >= length || index2 < 0 || index2 >= length) return false;

            var temp = arr.GetValue(index2);
            arr.SetValue(arr.GetValue(index1), index2);
            arr.SetValue(temp, index1);

            return true;
        }
        public static bool Swap(this IList arr, int index1, int index2)
        {
            var length = arr.Count;

            if (index1 < 0 || index1 >= length || index2 < 0 || index2 >= length) return false;

            var temp = arr[index1];
            arr[index1] = arr[index2];
            arr[index2] = temp;

            return true;
        }
        public static bool Swap<T>(this IList<T> arr, int index1, int index2)
        {
            var length = arr.Count;

            if (index1 < 0 || index1 >= length || index2 < 0 || index2 >= length) return false;

            var temp = arr[index1];
            arr[index1] = arr[index2];
            arr[index2] = temp;

            return true;
        }
        public static bool Swap<T>(this T[] arr, int index1, int index2)
        {
            var length = arr.Length;

            if (index1 < 0 || index1 >= length || index2 < 0 || index2 >= length) return false;

            var temp = arr[index1];
            arr[index1] = arr[index2];
            arr[index2] = temp;

            return true;
        }
    }
}
