using System;
using System.Collections.Generic;
using System.Linq;

namespace Util
{
    /// <summary>
    /// A map of at most capacity entries; putting a new key into a full cache drops the entry
    /// used least recently (Get and Put count as use).
    /// </summary>
    public class LRUCache<K, V>
    {
        public class Node
        {
            public K key;
            public V value;
        }

        private readonly int _capacity;
        private readonly LinkedList<Node> _order = new LinkedList<Node>();
        private readonly Dictionary<K, LinkedListNode<Node>> _nodes = new Dictionary<K, LinkedListNode<Node>>();

        public LRUCache(int capacity)
        {
            _capacity = capacity;
        }

        public V Get(K key)
        {
            LinkedListNode<Node> node;
            if (!_nodes.TryGetValue(key, out node)) return default(V);
            _order.Remove(node);
            _order.AddFirst(node);
            return node.Value.value;
        }

        public void Put(K key, V value)
        {
            LinkedListNode<Node> node;
            if (_nodes.TryGetValue(key, out node))
            {
                _order.Remove(node);
            }
            else
            {
                if (_nodes.Count >= _capacity)
                {
                    _nodes.Remove(_order.Last.Value.key);
                    _order.RemoveLast();
                }
                node = new LinkedListNode<Node>(new Node { key = key });
                _nodes[key] = node;
            }
            node.Value.value = value;
            _order.AddFirst(node);
        }

        public void Clear()
        {
            _order.Clear();
            _nodes.Clear();
        }

        /// <summary>
        /// The values whose keys match, most recently used first.
        /// </summary>
        public List<V> GetValues(Func<K, bool> keyFilter)
        {
            return _order.Where(n => keyFilter(n.key)).Select(n => n.value).ToList();
        }

        public IEnumerable<Node> Nodes()
        {
            return _order;
        }
    }
}
