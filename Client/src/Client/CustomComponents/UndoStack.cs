/*
 * Keeps a bounded history of strings, newest first, at the head of a linked list, and can be saved
 * to and restored from an Android Parcel. Push adds at the head, skips a value equal to the
 * current head, and trims the tail once the count exceeds MaxSize. Pop and Peek read the head and
 * return null when the list is empty. The parcel constructor reads MaxSize and then the strings in
 * the same order that WriteToParcel writes them. The exported CREATOR field gives Android the
 * creator it uses to rebuild instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Runtime;
using Java.Interop;
using Object = Java.Lang.Object;

namespace Client.CustomComponents
{
    public class UndoStack : Object, IParcelable
    {
        public UndoStack()
        {
            MaxSize = Str.UndoRedoStackSize;
            list = new LinkedList<string>();
        }

        private UndoStack(Parcel parcel)
        {
            MaxSize = parcel.ReadInt();
            var items = new List<string>();
            // The list is written head first, so rebuilding it in read order keeps the newest
            // entry at the head.
            parcel.ReadStringList(items);
            list = new LinkedList<string>(items);
        }

        [ExportField("CREATOR")]
        public static SavedStateCreator InitializeCreator()
            => new SavedStateCreator();

        public class SavedStateCreator : Object, IParcelableCreator
        {
            public Object CreateFromParcel(Parcel source) => new UndoStack(source);
            public Object[] NewArray(int size) => new UndoStack[size];
        }

        private const int DEFAULT_STACK_SIZE = 20;

        private readonly LinkedList<string> list;
        private int maxSize;

        public int MaxSize
        {
            get => maxSize;
            set => maxSize = value;
        }

        public int Count => list.Count;

        public void WriteToParcel(Parcel dest, [GeneratedEnum] ParcelableWriteFlags flags)
        {
            dest.WriteInt(MaxSize);
            dest.WriteStringList(list.ToList());
        }

        public int DescribeContents()
        {
            return 0;
        }


        public void Push(string undoText)
        {
            //avoiding duplicates in a row
            if (list.Count != 0)
            {
                // This is an ordinal, case-sensitive comparison with the head only, so pushing
                // "a","a" stores one entry but "a","b","a" stores three.
                var do_equals = string.Equals(undoText, list.First.Value);
                if (!do_equals)
                    list.AddFirst(undoText);
                else
                    return;
            }
            else
            {
                list.AddFirst(undoText);
            }

            // Only one entry is removed per push: with MaxSize 3 and three entries, pushing a
            // fourth drops the oldest and leaves three.
            if (list.Count > MaxSize)
                list.RemoveLast();
        }

        public string Pop()
        {
            if (list.Count == 0)
                return null;

            var undoText = list.First.Value;
            list.RemoveFirst();
            return undoText;
        }

        public string Peek()
        {
            if (list.Count == 0)
                return null;

            return list.First.Value;
        }

        public void Clear()
        {
            list.Clear();
        }
    }
}
