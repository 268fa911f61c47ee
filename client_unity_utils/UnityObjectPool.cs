/*
 * Keeps reusable clones of one Unity object and tracks which of them are in use. Three parallel
 * structures share the state: pool holds the clones, idList holds their instance ids at the same
 * indices, and readyDic maps each id to true when that clone is free. GetFreeObject hands out the
 * first free clone or grows the pool, SetFreeObject returns one, Clear trims free clones back
 * toward the initial count, and Dispose destroys them all. Optional callbacks run on creation,
 * activation, deactivation and destruction.
 */
using System;
using System.Collections.Generic;

namespace client_unity_utils
{
    public class UnityObjectPool<T> where T : UnityEngine.Object
    {
        private List<T> pool;
        private List<int> idList;
        private Dictionary<int, bool> readyDic;
        private int initCount;
        private T originalObject = null;
        private Action<T> initCall;
        private Action<T> clearCall;
        private Action<T> activateCall;
        private Action<T> deactivateCall;

        public UnityObjectPool(int initCount, T originalObject,
            Action<T> initCall = null,
            Action<T> clearCall = null,
            Action<T> activateCall = null,
            Action<T> deactivateCall = null)
        {
            this.initCount = initCount;
            this.originalObject = originalObject;
            this.initCall = initCall;
            this.clearCall = clearCall;
            this.activateCall = activateCall;
            this.deactivateCall = deactivateCall;

            this.readyDic = new Dictionary<int, bool>();
            this.idList = new List<int>();
            this.pool = new List<T>();

            T tempObject = null;
            var tempId = 0;
            // Creates initCount clones up front; each runs through initCall and starts out free.
            for (var i = 0; i < initCount; i++)
            {
                tempObject =  UnityEngine.Object.Instantiate<T>(this.originalObject);
                if (initCall != null) initCall(tempObject);
                tempId = tempObject.GetInstanceID();
                this.readyDic.Add(tempId, true);
                this.pool.Add(tempObject);
                this.idList.Add(tempId);
            }
        }

        /// <summary>
        /// 置空
        /// </summary>
        public void Dispose()
        {
            var poolCount = this.pool.Count;
            for (var i = 0; i < poolCount; i++)
            {
                // Frees each clone first, so clones still in use get deactivateCall before
                // clearCall and destruction.
                SetFreeObject(pool[i]);
                if (clearCall != null) clearCall(pool[i]);
                UnityEngine.Object.Destroy(this.pool[i]);
            }

            this.pool.Clear();
            this.idList.Clear();
            this.readyDic.Clear();
            this.initCount = 0;
            this.pool = null;
            this.idList = null;
            this.readyDic = null;
            this.originalObject = null;
            this.initCall = null;
            this.clearCall = null;
            this.activateCall = null;
            this.deactivateCall = null;
        }

        public int TotalObjectCount
        {
            get
            {
                // Reports 0 once Dispose has set the list to null.
                if (this.pool != null)
                {
                    return this.pool.Count;
                }
                else
                {
                    return 0;
                }
            }
        }

        public T GetFreeObject()
        {
            var count = this.pool.Count;
            T obj = null;
            // Scans in list order, so the earliest free clone is reused first.
            for (var i = 0;i < count;i++)
            {
                obj = this.pool[i];
                if (this.readyDic[this.idList[i]])
                {
                    if (activateCall != null) activateCall(obj);
                    this.readyDic[this.idList[i]] = false;
                    return obj;
                }
            }
            var newObj = CreateItem();
            if (activateCall != null) activateCall(newObj);
            // CreateItem appended the new clone last, so the last id is the one to mark as in use.
            this.readyDic[this.idList[this.idList.Count - 1]] = false;
            return newObj;
        }

        private T CreateItem()
        {
            var tempObject = UnityEngine.Object.Instantiate<T>(this.originalObject);
            if (this.initCall != null) this.initCall(tempObject);
            var tempId = tempObject.GetInstanceID();
            this.readyDic.Add(tempId, true);
            this.pool.Add(tempObject);
            this.idList.Add(tempId);
            return tempObject;
        }

        public void SetFreeObject(T item)
        {
            int index = pool.IndexOf(item);
            if (index > -1)
            {
                var id = idList[index];
                // Freeing a clone that is already free does nothing, so deactivateCall runs only
                // when the clone was marked in use.
                if (!readyDic[id])
                {
                    if (deactivateCall != null) deactivateCall(item);
                    readyDic[id] = true;
                    return;
                }                
            }
            else
            {
                // Only objects created by this pool are accepted.
                throw new Exception("Item to be set free is not in the pool.");
            }
        }

        public void Clear()
        {
            var count = pool.Count;
            for(var i = 0;i < count;i++)
            {
                // Stops once the pool has shrunk to initCount. For example, with initCount 2 and
                // five clones where the first, second and fourth are free: the first two are
                // destroyed, the fourth is destroyed at count 3, and the loop returns at count 2.
                if (this.initCount >= count) return;
                if (this.readyDic[this.idList[i]])
                {
                    if (clearCall != null) clearCall(pool[i]);
                    UnityEngine.Object.Destroy(pool[i]);
                    this.pool.RemoveAt(i);
                    this.idList.RemoveAt(i);
                    // Steps back after RemoveAt so that the element which shifted into index i is
                    // checked next.
                    i--;
                    count--;
                }
            }
        }
    }
}
