/*
 * A generic ordered tree node that holds a value, a tag, its children and a link to its parent.
 * The insert and remove methods keep the parent link in step with the child list, and Clone copies
 * the whole subtree. Two lazy traversals yield a selector's result for each node, either
 * breadth-first or depth-first in pre-order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Super_Sequencer_Designer
{
    public class TreeNode<T> : ICloneable
    {
        public TreeNode() { }
        public TreeNode(T value) { this.Value = value; }

        public TreeNode<T> AddChild(T value)
        {
            // Passing the current child count as the index appends the node at the end.
            return this.InsertChild(this.children.Count, value);
        }

        public TreeNode<T> AddChild(TreeNode<T> node)
        {
            return this.InsertChild(this.children.Count, node);
        }

        public TreeNode<T>[] AddChildren(params T[] values)
        {
            // ToArray forces the Select, so every value is added at once and in order, even if the
            // caller ignores the returned array.
            return values.Select(x => this.AddChild(x)).ToArray();
        }

        public TreeNode<T>[] AddChildren(params TreeNode<T>[] values)
        {
            return values.Select(x => this.AddChild(x)).ToArray();
        }

        /// <summary>
        /// The node structure is copied deeply, but Value and Tag are assigned as they are, so
        /// reference-type values are shared between the original and the clone. The cloned root has
        /// no parent.
        /// </summary>
        public object Clone()
        {
            var result = new TreeNode<T>(this.Value);
            result.Tag = this.Tag;

            foreach (var node in this.children)
            {
                var newnode = (TreeNode<T>)node.Clone();
                newnode.parent = result;
                result.children.Add(newnode);
            }

            return result;
        }

        public TreeNode<T> InsertChild(int index, T value)
        {
            return this.InsertChild(index, new TreeNode<T>(value));
        }

        public TreeNode<T> InsertChild(int index, TreeNode<T> node)
        {
            node.parent = this;
            this.children.Insert(index, node);
            return node;
        }

        public bool RemoveChild(TreeNode<T> node)
        {
            node.parent = null;
            return this.children.Remove(node);
        }

        public void RemoveChildren()
        {
            // Removing index 0 each time and clearing its parent link leaves the list empty and
            // every former child detached.
            while (this.children.Any())
            {
                this.children[0].parent = null;
                this.children.RemoveAt(0);
            }
        }

        /// <summary>
        /// Results are produced lazily as the caller enumerates. Each node is yielded before its
        /// children are queued, so nodes come level by level, left to right.
        /// </summary>
        public IEnumerable<TResult> GetBfsFlattenNodes<TResult>(Func<TreeNode<T>, TResult> selector)
        {
            var queue = new Queue<TreeNode<T>>();
            queue.Enqueue(this);

            while (queue.Count > 0)
            {
                var node = queue.Dequeue();
                yield return selector(node);
                queue.EnqueueRange(node.children);
            }
        }

        public IEnumerable<TResult> GetDfsFlattenNodes<TResult>(Func<TreeNode<T>, TResult> selector)
        {
            var stack = new Stack<TreeNode<T>>();
            stack.Push(this);

            while (stack.Count > 0)
            {
                var node = stack.Pop();
                yield return selector(node);
                // Children are pushed last-first so that the first child is popped next, giving
                // pre-order from left to right. For example, with children A and B, all of A's
                // subtree is yielded before B.
                for (var i = node.Children.Count - 1; i >= 0; i--) stack.Push(node.Children[i]);
            }
        }

        List<TreeNode<T>> children = new List<TreeNode<T>>();
        /// <summary>
        /// A read-only view over the live list rather than a copy, so it reflects later inserts and
        /// removals.
        /// </summary>
        public ReadOnlyCollection<TreeNode<T>> Children { get { return this.children.AsReadOnly(); } }
        public T Value { get; set; }
        public object Tag { get; set; }
        public TreeNode<T> Parent { get { return this.parent; } }
        TreeNode<T> parent;
    }
}
