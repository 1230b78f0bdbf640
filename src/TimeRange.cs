/*
 * Records a set of integer frame numbers as a sorted linked list of half-open ranges [min, max).
 * AddValue finds the first range whose max is not below the value. It then extends that range,
 * inserts a new single-value range before it, or appends one at the end. MergeJoined then fuses
 * ranges that now touch. IsSet scans for a range that contains the value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Shuggy
{
    class TimeSet
    {
        class TimeRange
        {
            public int min, max;

            public TimeRange(int value)
            {
                min = value;
                max = value+1;
            }

            public bool Contains(int time)
            {
                return (time >= min && time < max);
            }
        }
        
        LinkedList<TimeRange> times = new LinkedList<TimeRange>();

        public void AddValue(int value)
        {
            var node = times.First;
            // Stops at the first range with max >= value. With ranges [5,7) and [10,11), adding 7
            // stops at [5,7) and extends it to [5,8). Adding 9 stops at [10,11) and extends it
            // down to [9,11).
            while (node != null && value > node.Value.max)
            {
                node = node.Next;
            }

            if (node == null)
            {
                TimeRange range = new TimeRange(value);
                times.AddLast(new LinkedListNode<TimeRange>(range));
            }
            else
            {
                if(node.Value.Contains(value))
                {
                    return;
                }
                else if (value +1 == node.Value.min)
                {
                    node.Value.min -= 1;
                }
                else if (value == node.Value.max)
                {
                    node.Value.max += 1;
                }
                else
                {
                    TimeRange range = new TimeRange(value);
                    times.AddBefore(node,new LinkedListNode<TimeRange>(range));
                }
            }

            // Extending can close the gap to the next range. With [5,8) and [9,11), adding 8 gives
            // [5,9), which then merges into [5,11).
            MergeJoined();
        }

        public bool IsSet(int value)
        {
            var node = times.First;
            while (node != null && !node.Value.Contains(value))
            {
                node = node.Next;
            }
            return (node != null);
        }

        void MergeJoined()
        {
            var node = times.First;
            while(node != null)
            {
                if(node.Next != null && node.Value.max == node.Next.Value.min)
                {
                    node.Value.max = node.Next.Value.max;
                    times.Remove(node.Next);
                }
                node = node.Next;
            }
        }
    }
}
