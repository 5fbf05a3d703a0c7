using System.Collections.Generic;

namespace UlpbtUtils
{
    /// <summary>
    /// A queue that drops its oldest item once it reaches Limit.
    /// </summary>
    public class LimitedQueue<T> : Queue<T> 
        { 
            public int Limit { get; set; }

            public LimitedQueue(int limit) : base(limit) 
            { 
                Limit = limit; 
            }

            /// <summary>
            /// This hides Enqueue rather than overriding it, so a call through a Queue&lt;T&gt;
            /// reference skips the limit.
            /// </summary>
            public new void Enqueue(T item) 
            { 
                // If the queue gets bigger than we want, call Dequeue to shrink it
                if (Count >= Limit) 
                {
                    Dequeue();
                }

                // Now, call the regular Enqueue
                base.Enqueue (item); 
            } 
        
    }
}
