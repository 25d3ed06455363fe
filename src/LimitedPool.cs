using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Hands out a fixed set of objects in rotation. Pop takes the front object and puts it straight
/// back at the end, so nothing ever leaves the queue, and popping an empty pool throws.
/// </summary>
public class LimitedPool<T>
{
    private Queue<T> m_pool = new Queue<T>();

    public void Push(T obj)
    {
        if(obj is ILimitedPoolObj)
        {
            ILimitedPoolObj pooled = (ILimitedPoolObj)obj;
            pooled.Pushed();
        }

        m_pool.Enqueue(obj);
    }

    public T Pop()
    {
        T obj = m_pool.Dequeue();
        m_pool.Enqueue(obj);

        if(obj is ILimitedPoolObj)
        {
            ILimitedPoolObj pooled = (ILimitedPoolObj)obj;
            pooled.Popped();
        }

        return obj;
    }
}
