/*
 * Stores string keys that may carry several values, keeping two views in step: an
 * OrderedDictionary from each key to a List of its values in Add order, and a flat list of every
 * key/value pair in call order. Lookups by key go through the dictionary, while enumeration walks
 * the flat list and yields DictionaryEntry items, so a key added three times is enumerated three
 * times. Add is the only method here that writes to either view.
 */
using SCollection = System.Collections.Specialized;
using GCollection = System.Collections.Generic;
using System.Collections;
using System.Linq;

public class MultiOrderedDictionary : IEnumerable
{
    /// <summary>
    /// Each value is a List&lt;object&gt; that always holds at least one item, since a key enters
    /// only together with its first value.
    /// </summary>
    private SCollection::OrderedDictionary dic_;
    /// <summary>
    /// Duplicates are kept here, and this list backs both Pairs and enumeration.
    /// </summary>
    private GCollection::List < GCollection::KeyValuePair < string, object > > pair_list_;

    public MultiOrderedDictionary()
    {
        dic_ = new SCollection::OrderedDictionary();
        pair_list_ = new GCollection::List < GCollection::KeyValuePair < string, object > >();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        // The enumerator receives this same list rather than a copy, so an Add made
        // mid-enumeration is still reached by it.
        return new MultiOrderedDictionaryEnum(pair_list_);
    }


    public GCollection::List < GCollection::KeyValuePair < string, object > > Pairs { get { return pair_list_; } }

    public void Add(string key, object value)
    {
        pair_list_.Add(new GCollection::KeyValuePair<string, object>(key, value));

        // value 리스트에 추가하기
        if (dic_.Contains(key))
        {
            ((GCollection::List<object>)dic_[key]).Add(value);
        }
        else
        {
            // First value for a new key: the list created here is what later Adds for the same key
            // append to.
            GCollection::List<object> valueList = new GCollection::List<object>();
            valueList.Add(value);
            dic_.Add(key, valueList);
        }
    }

    public bool Contains(string key)
    {
        return dic_.Contains(key);
    }

    public object Get(string key, int idx)
    {
        if (dic_.Contains(key))
        {
            // idx counts that key's values in Add order; an idx outside 0..count-1 throws, while
            // an unknown key returns null instead.
            return ((GCollection::List<object>)dic_[key])[idx];
        }
        return null;
    }

    public int GetValueCount(string key)
    {
        if (dic_.Contains(key))
        {
            return ((GCollection::List<object>)dic_[key]).Count;
        }
        return 0;
    }

    public object this[string key]
    {
        get
        {
            if (!dic_.Contains(key))
            {
                return null;
            }
            // The latest value wins, e.g. after Add("a",1) and Add("a",2) this returns 2.
            return ((GCollection::List<object>)dic_[key]).Last<object>();
        }
    }

    public ICollection keys
    {
        // Each key appears once, in the order of its first Add.
        get { return dic_.Keys; }
    }
}

public class MultiOrderedDictionaryEnum : IEnumerator
{
    private GCollection::List<GCollection::KeyValuePair<string, object>> pair_list_;

    /// <summary>
    /// -1 is the position before the first pair, so MoveNext must run before Current is read;
    /// reading Current at -1 or past the end throws from the list indexer.
    /// </summary>
    private int cur_idx_ = -1;

    public MultiOrderedDictionaryEnum(GCollection::List<GCollection::KeyValuePair<string, object>> pair_list)
    {
        pair_list_ = pair_list;
    }

    object IEnumerator.Current 
    {
        get 
        {
            GCollection::KeyValuePair<string, object> pair = pair_list_[cur_idx_];
            return new System.Collections.DictionaryEntry(pair.Key, pair.Value);
        }
    }

    public bool MoveNext()
    {
        cur_idx_++;
        // A null list is treated as empty.
        if (pair_list_ == null || cur_idx_ >= pair_list_.Count)
        {
            return false;
        }
        return true;
    }

    public void Reset()
    {
        cur_idx_ = -1;
    }
}
