/*
 * Keeps motion chain elements ordered by start time and answers three questions: which element
 * covers a given time, which element follows it, and the chain's total displacement for a model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanrovia.Common;
using Lanrovia.Common.DanceMotion;
using Lanrovia.Common.Model;
using Lanrovia.Common.Analyze;
using CTUtilCLR;

namespace Lanrovia.Maker
{
    /// <summary>
    /// MotionChain holds a list of MotionChainElement items, kept sorted by start time.
    /// </summary>
    public class MotionChain
    {
        public CtVector3D LastPosition { get; set; }
        
        public List<MotionChainElement> Elements
        {
            // The live list is returned, so changes made through it bypass the sorting done by the
            // add methods.
            get
            {
                return this.elements;
            }
        }

        public void AddElement(MotionChainElement element)
        {
            this.elements.Add(element);
            // The whole list is re-sorted after each add; List.Sort is not stable, so elements
            // with equal start times may swap order.
            this.elements.Sort(delegate(MotionChainElement e0, MotionChainElement e1)
            {
                return Math.Sign(e0.StartTime - e1.StartTime);
            });
        }

        public void AddChain(MotionChain chain)
        {
            // The other chain's elements are shared, not copied.
            this.elements.AddRange(chain.elements);
            this.elements.Sort(delegate(MotionChainElement e0, MotionChainElement e1)
            {
                return Math.Sign(e0.StartTime - e1.StartTime);
            });
        }

        /// <summary>
        ///Gets the element to which the time applies.
        /// </summary>
        /// <param name="currentTime">Current time (seconds)</param>
        public MotionChainElement GetElement(double currentTime)
        {
            // On an empty list, index 0 is out of range and List throws.
            return this.elements[GetElementIndex(currentTime)];
        }

        public int GetElementIndex(double currentTime)
        {
            int retIdx = 0;

            // Scans from the end for the last element that starts strictly before currentTime.
            // With starts 0, 2 and 4, time 2 gives 0, 2.5 gives 1 and 10 gives 2. Times at or
            // before the first start, and an empty list, give 0.
            for (int i = this.elements.Count - 1; i >= 0; i--)
            {
                if (this.elements[i].StartTime < currentTime)
                {
                    retIdx = i;
                    break;
                }
            }

            return retIdx;
        }

        public MotionChainElement GetNextElement(double currentTime)
        {
            MotionChainElement ret = null;
            int idx = GetElementIndex(currentTime);

            // After the last element there is no next one, so the last element itself is returned.
            if (idx + 1 < this.elements.Count)
            {
                ret = this.elements[idx + 1];
            }
            else
            {
                ret = this.elements[idx];
            }

            return ret;
        }

        public CtVector3D GetDisplacement(IDanceModel model)
        {
            CtVector3D ret = new CtVector3D(0, 0, 0);
            DanceMotionInformation info;

            foreach (var elem in this.elements)
            {
                info = elem.Motion.GetDanceMotionInformation(model);
                // Each motion's displacement counts once per repeat.
                ret += info.Displacement * elem.RepeatCount;
            }

            return ret;
        }

        // MotionChain element collection
        private List<MotionChainElement> elements = new List<MotionChainElement>();
    }
}
