/*
 * Keeps an observable collection and a dictionary keyed by GetKeyFromData in step, so items can be
 * found by key while change notifications still fire. Every insert, remove, replace and clear goes
 * through the overridden ObservableCollection hooks, and each one updates the dictionary alongside
 * the list. Keys must be unique, and a clash raises AddingDuplicateException. Removal recomputes
 * the key from the stored item, so a subclass's key extraction must return the same key for an
 * item each time.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;
namespace Syriren.Collections
{
	public class AddingDuplicateException : InvalidOperationException
	{
		public AddingDuplicateException()
			: base()
		{

		}
	}

	public abstract class ObservableHashList<TKey, TData> : ObservableCollection<TData>
	{
		private Dictionary<TKey, TData> _hashDic;
  
		public abstract TKey GetKeyFromData(TData data);
        /// <summary>
        /// Get data by key
        /// </summary>
        /// <param name="key"></param>
        /// <value></value>
        /// <returns></returns>
        public TData this[TKey key]
        {
            get
            {
                // An unknown key throws KeyNotFoundException from the dictionary.
                return _hashDic[key];
            }
            set
            {
                //Index se bang -1 neu khong tim thay
                int index;
                // The key is ignored and the value is found by item equality, so a value whose key
                // is taken by an unequal item goes to Add and throws AddingDuplicateException.
                if (!((index = IndexOf(value)) == -1))
                {
                    SetItem(index, value);
                }
                else
                {
                    Add(value);
                }
            }
        }

        //Constructors
        public ObservableHashList()
        {
            _hashDic = new Dictionary<TKey, TData>();
        }

        //Methods

        public bool ContainsKey(TKey key)
        {
            return _hashDic.ContainsKey(key);
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            _hashDic.Clear();
        }

        protected override void InsertItem(int index, TData item)
        {
            try
            {
                // The dictionary is updated first, so a duplicate key throws before the list
                // changes. Any ArgumentException, including one for a null key, is reported as
                // AddingDuplicateException.
                _hashDic.Add(GetKeyFromData(item), item);
                base.InsertItem(index, item);
            }
            catch (System.ArgumentException)
            {
                throw new AddingDuplicateException();
            }
        }

        protected override void RemoveItem(int index)
        {
            // The key comes from the item still in the list, before base removal shifts the
            // indexes.
            _hashDic.Remove(GetKeyFromData(base[index]));
            base.RemoveItem(index);
        }

        protected override void SetItem(int index, TData item)
        {
            TKey oldKey = GetKeyFromData(base[index]);
            TKey newKey = GetKeyFromData(item);
            // If the new key equals the old one by the dictionary's comparer, the call is allowed,
            // so an item can be replaced by an updated copy of itself.
            if (_hashDic.ContainsKey(newKey) && !_hashDic.Comparer.Equals(oldKey, newKey))
            {
                throw new AddingDuplicateException();
            }
            _hashDic.Remove(oldKey);
            base.SetItem(index, item);
            // A key equal to another item's is rejected above, so the indexer only stores the
            // new entry.
            _hashDic[newKey] = item;
        }
    }
}
