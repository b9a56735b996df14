/*
 * A shuffled pool of values drawn without putting back, so that over each pool the values come
 * out exactly in proportion to their weights: weights 0.7 and 0.3 in a pool of 10 give seven of
 * the first value and three of the second. When fewer than minLeft entries are left, a fresh pool
 * is added to what is left and the whole is shuffled again.
 */
using System.Collections.Generic;

namespace Framework
{
    public class RandomPool
    {
        readonly float[] _weights;
        readonly object[] _values;
        readonly int _size;
        readonly int _minLeft;
        readonly List<object> _pool = new List<object>();

        public RandomPool(float[] weights, object[] values, int size, int minLeft)
        {
            _weights = weights;
            _values = values;
            _size = size;
            _minLeft = minLeft;
            refill();
        }

        /// <summary>
        /// How many entries are left in the pool.
        /// </summary>
        public int GetRandomPoolLength
        {
            get { return _pool.Count; }
        }

        /// <summary>
        /// Removes and returns the entry at a random index in [from, to) of what is left; to is cut
        /// to the pool's length.
        /// </summary>
        public object PopValueFromRandomPool(int from, int to)
        {
            if (to > _pool.Count)
            {
                to = _pool.Count;
            }
            int index = UnityEngine.Random.Range(from, to);
            object value = _pool[index];
            _pool.RemoveAt(index);
            if (_pool.Count < _minLeft)
            {
                refill();
            }
            return value;
        }

        /// <summary>
        /// Each value gets its weight's share of size entries, rounded to the nearest whole entry.
        /// </summary>
        void refill()
        {
            float total = 0;
            for (int i = 0; i < _weights.Length; i++)
            {
                total += _weights[i];
            }
            for (int i = 0; i < _values.Length; i++)
            {
                int count = (int)System.Math.Round(_weights[i] / total * _size);
                for (int j = 0; j < count; j++)
                {
                    _pool.Add(_values[i]);
                }
            }
            for (int i = _pool.Count - 1; i > 0; i--)
            {
                int k = UnityEngine.Random.Range(0, i + 1);
                object t = _pool[i];
                _pool[i] = _pool[k];
                _pool[k] = t;
            }
        }
    }
}
