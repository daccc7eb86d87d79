/*
 * Keeps an in-memory list of objects keyed by string ID, each stamped with the local time it was
 * last stored. SetCacheDataAsync overwrites the entry with a matching ID or appends a new one.
 * GetCacheDataAsync returns the stored object cast to the requested type, and can treat entries
 * older than a given age as absent. One semaphore lets a single caller at a time set, get or run
 * DisposeAsync, which empties the list so that all later calls fail.
 */
using Ixtelin.GameCaster.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Ixtelin.GameCaster
{
    class CacheDataManager
    {
        private List<CacheData> cacheData = new List<CacheData>();
        SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);
        private bool isDisposed = false;
        /// <summary>
        /// A null or empty ID is refused with false, so no stored entry has one. For a known ID the
        /// existing entry keeps its identity and only gets new data and a fresh timestamp, which
        /// restarts its age for expiry checks.
        /// </summary>
        public async Task<bool> SetCacheDataAsync(object data, string id)
        {
            if (isDisposed || string.IsNullOrEmpty(id))
            {
                return false;
            }

            try
            {
                await semaphoreSlim.WaitAsync();
                CacheData cache = cacheData.FirstOrDefault(m => m.ID == id);
                bool isAdd = false;

                if (cache == null)
                {
                    cache = new CacheData();
                    isAdd = true;
                }

                cache.Data = data;
                cache.ID = id;
                cache.LastSetTime = DateTime.Now;
                if (isAdd)
                {
                    cacheData.Add(cache);
                }
                return true;
            }
            catch (Exception ex)
            {
                FPSService.Instance.PrintLog($"SetCacheDataAsync Ex:{ex}", true);
                return false;
            }
            finally
            {
                semaphoreSlim.Release();
            }
        }


        public async Task<T> GetCacheDataAsync<T>(string id, TimeSpan? timeSpan = null)
        {
            if (isDisposed)
            {
                return default(T);
            }
            try
            {
                await semaphoreSlim.WaitAsync();
                var cache = cacheData.FirstOrDefault(m => m.ID == id);
                if (cache == null)
                {
                    return default(T);
                }

                if (timeSpan != null)
                {
                    // Age counts from the last set. For example, an entry stored 6 seconds ago
                    // read with a 5-second window gives a span of 6s, which is over 5s, so
                    // default(T) comes back; at exactly 5s it is still returned.
                    TimeSpan span = DateTime.Now - cache.LastSetTime;
                    if (span > timeSpan)
                    {
                        return default(T);
                    }
                }
                // A stored object of another type throws InvalidCastException here, which the
                // catch logs and turns into default(T).
                return (T)cache.Data;
            }
            catch (Exception ex)
            {
                FPSService.Instance.PrintLog($"GetCacheDataAsync Ex:{ex}", true);
                return default(T);
            }
            finally
            {
                semaphoreSlim.Release();
            }
        }

        public async Task DisposeAsync()
        {
            await semaphoreSlim.WaitAsync();
            cacheData.Clear();
            isDisposed = true;
            semaphoreSlim.Release();
        }
    }

    class CacheData
    {
        public object Data { get; set; }

        public DateTime LastSetTime { get; set; }
        public string ID { get; set; }
    }
}
