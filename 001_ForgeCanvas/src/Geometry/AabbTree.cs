using System;
using System.Collections.Generic;

namespace ForgeCanvas.Geometry;

/// <summary>
/// Dynamic bounding-volume hierarchy. Inserting or moving an item is
/// O(log n); a region query touches only the subtrees whose boxes intersect
/// it, so a query near the cursor stays cheap even with hundreds of
/// thousands of shapes on the board.
/// </summary>
public sealed class AabbTree<T>
{
    /// <summary>
    /// Sentinel index for no node; a leaf is recognised by Left equal to it.
    /// </summary>
    private const int Null = -1;

    private struct Node
    {
        public Aabb Box;
        public int Parent;
        public int Left;
        public int Right;
        /// <summary>
        /// Height 0 marks a live leaf, -1 a free pool slot, and positive values internal nodes;
        /// EnsureLeaf relies on this.
        /// </summary>
        public int Height;
        /// <summary>
        /// Internal nodes keep default here; only leaves carry an item.
        /// </summary>
        public T Item;
        public readonly bool IsLeaf => Left == Null;
    }

    /// <summary>
    /// Nodes live in one growable array so handles stay valid integers across resizes.
    /// </summary>
    private Node[] nodes = new Node[16];
    private int root = Null;
    /// <summary>
    /// Free slots are chained through their Parent field.
    /// </summary>
    private int freeList = Null;

    public AabbTree() => ChainFreeNodes(0);

    public int Count { get; private set; }

    /// <summary>Bounding box around every item, or empty.</summary>
    public Aabb Bounds => root == Null ? Aabb.Empty : nodes[root].Box;

    /// <summary>Longest root-to-leaf path; a measure of how well balanced the tree is.</summary>
    public int Height => root == Null ? 0 : nodes[root].Height;

    /// <summary>Insert an item and return its handle.</summary>
    public int Insert(T item, Aabb box)
    {
        // The returned index is the handle, stable until Remove because nodes are never moved.
        var leaf = AllocateNode();
        nodes[leaf].Box = box;
        nodes[leaf].Item = item;
        nodes[leaf].Height = 0;
        InsertLeaf(leaf);
        Count++;
        return leaf;
    }

    /// <summary>Remove the item with the given handle; the handle becomes invalid.</summary>
    public void Remove(int proxy)
    {
        EnsureLeaf(proxy);
        RemoveLeaf(proxy);
        FreeNode(proxy);
        Count--;
    }

    /// <summary>Replace the bounding box of an item. No-op when unchanged.</summary>
    public void Update(int proxy, Aabb box)
    {
        EnsureLeaf(proxy);
        // Unchanged boxes skip the remove and reinsert, so the tree shape is left alone.
        if (nodes[proxy].Box == box)
            return;
        RemoveLeaf(proxy);
        nodes[proxy].Box = box;
        InsertLeaf(proxy);
    }

    public T GetItem(int proxy)
    {
        EnsureLeaf(proxy);
        return nodes[proxy].Item;
    }

    public Aabb GetBox(int proxy)
    {
        EnsureLeaf(proxy);
        return nodes[proxy].Box;
    }

    /// <summary>All items whose boxes overlap <paramref name="area"/>, in no particular order.</summary>
    public void Query(Aabb area, List<T> results)
    {
        Query(area, item =>
        {
            results.Add(item);
            return true;
        });
    }

    /// <summary>
    /// Visit items overlapping <paramref name="area"/>. Return false from the
    /// visitor to stop the walk early.
    /// </summary>
    public void Query(Aabb area, Func<T, bool> visitor)
    {
        if (root == Null)
            return;

        var stack = new Stack<int>();
        stack.Push(root);
        while (stack.Count > 0)
        {
            var index = stack.Pop();
            // A ref into the array is safe here because the visitor cannot resize the tree's
            // storage from inside this walk.
            ref var node = ref nodes[index];
            if (!node.Box.Overlaps(area))
                continue;
            if (node.IsLeaf)
            {
                if (!visitor(node.Item))
                    return;
            }
            else
            {
                // Pushing both children means the right subtree is visited first; order is not
                // part of the contract.
                stack.Push(node.Left);
                stack.Push(node.Right);
            }
        }
    }

    public void Clear()
    {
        nodes = new Node[16];
        root = Null;
        freeList = Null;
        Count = 0;
        ChainFreeNodes(0);
    }

    // --- Construction ---

    private void InsertLeaf(int leaf)
    {
        if (root == Null)
        {
            root = leaf;
            nodes[root].Parent = Null;
            return;
        }

        // The sibling may be a leaf or an internal node; the new parent takes the sibling's place
        // in either case.
        var sibling = FindBestSibling(nodes[leaf].Box);
        var oldParent = nodes[sibling].Parent;

        var parent = AllocateNode();
        nodes[parent].Parent = oldParent;
        nodes[parent].Item = default!;
        nodes[parent].Box = nodes[leaf].Box.Union(nodes[sibling].Box);
        // Provisional height; RefitUpwards recomputes it from both children.
        nodes[parent].Height = nodes[sibling].Height + 1;
        nodes[parent].Left = sibling;
        nodes[parent].Right = leaf;
        nodes[sibling].Parent = parent;
        nodes[leaf].Parent = parent;

        if (oldParent == Null)
            root = parent;
        else
            ReplaceChild(oldParent, sibling, parent);

        // The refit starts at the new parent so every ancestor box grows to include the leaf.
        RefitUpwards(nodes[leaf].Parent);
    }

    private int FindBestSibling(Aabb leafBox)
    {
        var index = root;
        while (!nodes[index].IsLeaf)
        {
            ref var node = ref nodes[index];
            // Perimeter stands in for area as the surface-area-heuristic cost; it stays meaningful
            // for zero-height boxes such as horizontal lines.
            var area = node.Box.Perimeter;
            var combinedArea = node.Box.Union(leafBox).Perimeter;

            // Cost of pairing the new leaf with this whole subtree versus
            // descending into one of the children.
            var costHere = 2.0 * combinedArea;
            // Every ancestor of a deeper sibling also grows by this much, so the amount is charged
            // to both children.
            var inherited = 2.0 * (combinedArea - area);
            var costLeft = DescendCost(node.Left, leafBox) + inherited;
            var costRight = DescendCost(node.Right, leafBox) + inherited;

            if (costHere < costLeft && costHere < costRight)
                break;
            index = costLeft < costRight ? node.Left : node.Right;
        }
        return index;
    }

    private double DescendCost(int child, Aabb leafBox)
    {
        var bounds = nodes[child].Box.Union(leafBox).Perimeter;
        // A leaf sibling would gain a new parent with the whole union box; an internal child only
        // pays for its own growth.
        return nodes[child].IsLeaf ? bounds : bounds - nodes[child].Box.Perimeter;
    }

    private void RemoveLeaf(int leaf)
    {
        if (leaf == root)
        {
            root = Null;
            return;
        }

        var parent = nodes[leaf].Parent;
        var grandParent = nodes[parent].Parent;
        // Every internal node has two children, so the other one is the sibling.
        var sibling = nodes[parent].Left == leaf ? nodes[parent].Right : nodes[parent].Left;

        if (grandParent == Null)
        {
            // The parent was the root; its sibling takes over.
            root = sibling;
            nodes[sibling].Parent = Null;
            FreeNode(parent);
            return;
        }

        ReplaceChild(grandParent, parent, sibling);
        nodes[sibling].Parent = grandParent;
        FreeNode(parent);

        RefitUpwards(grandParent);
    }

    private void RefitUpwards(int index)
    {
        while (index != Null)
        {
            // Balance may return a different node now standing at this position; the refit
            // continues from it.
            index = Balance(index);
            ref var node = ref nodes[index];
            node.Height = 1 + System.Math.Max(nodes[node.Left].Height, nodes[node.Right].Height);
            node.Box = nodes[node.Left].Box.Union(nodes[node.Right].Box);
            index = node.Parent;
        }
    }

    /// <summary>
    /// AVL-style rebalancing using parent pointers. Height differences must
    /// step by two before anything moves, so incremental inserts and removes
    /// do nothing on the vast majority of refits.
    /// </summary>
    private int Balance(int iA)
    {
        ref var a = ref nodes[iA];
        // Height below 2 means the children differ by at most one, so no rotation can be needed.
        if (a.IsLeaf || a.Height < 2)
            return iA;

        var iB = a.Left;
        var iC = a.Right;
        var balance = nodes[iC].Height - nodes[iB].Height;

        if (balance > 1)
            return RotateUp(iA, iC, iB, promotedIsRight: true);
        if (balance < -1)
            return RotateUp(iA, iB, iC, promotedIsRight: false);
        return iA;
    }

    /// <summary>
    /// Promote <paramref name="iUp"/> above <paramref name="iA"/>; the
    /// shorter child of <paramref name="iUp"/> moves under <paramref name="iA"/>
    /// while the taller one stays with <paramref name="iUp"/>.
    /// </summary>
    private int RotateUp(int iA, int iUp, int iStay, bool promotedIsRight)
    {
        ref var a = ref nodes[iA];
        ref var up = ref nodes[iUp];
        ref var stay = ref nodes[iStay];

        // On equal heights the right child counts as taller.
        var tallerChild = nodes[up.Left].Height > nodes[up.Right].Height ? up.Left : up.Right;
        var shorterChild = tallerChild == up.Left ? up.Right : up.Left;

        // The promoted node always takes iA as its left child and keeps its taller child on the
        // right, whichever side it came from.
        up.Left = iA;
        up.Parent = a.Parent;
        a.Parent = iUp;

        if (up.Parent == Null)
            root = iUp;
        else
            ReplaceChild(up.Parent, iA, iUp);

        up.Right = tallerChild;
        if (promotedIsRight) a.Right = shorterChild; else a.Left = shorterChild;
        nodes[shorterChild].Parent = iA;

        // iA is refitted before the promoted node, since the promoted box is built from iA's new
        // box.
        a.Box = stay.Box.Union(nodes[shorterChild].Box);
        a.Height = 1 + System.Math.Max(stay.Height, nodes[shorterChild].Height);
        up.Box = a.Box.Union(nodes[tallerChild].Box);
        up.Height = 1 + System.Math.Max(a.Height, nodes[tallerChild].Height);

        return iUp;
    }

    private void ReplaceChild(int parent, int oldChild, int newChild)
    {
        if (nodes[parent].Left == oldChild)
            nodes[parent].Left = newChild;
        else
            nodes[parent].Right = newChild;
    }

    // --- Pool ---

    private int AllocateNode()
    {
        if (freeList == Null)
        {
            var size = nodes.Length;
            // Doubling keeps allocation amortised O(1); the new half is chained as free slots.
            Array.Resize(ref nodes, size * 2);
            ChainFreeNodes(size);
        }
        var node = freeList;
        // Following the chain through Parent pops the head of the free list.
        freeList = nodes[node].Parent;
        nodes[node] = new Node { Parent = Null, Left = Null, Right = Null, Height = 0 };
        return node;
    }

    private void FreeNode(int index)
    {
        nodes[index] = new Node { Parent = freeList, Left = Null, Right = Null, Height = -1 };
        freeList = index;
    }

    private void ChainFreeNodes(int from)
    {
        for (var i = from; i < nodes.Length; i++)
            nodes[i] = new Node { Parent = i + 1 < nodes.Length ? i + 1 : Null, Left = Null, Right = Null, Height = -1 };
        freeList = from;
    }

    private void EnsureLeaf(int proxy)
    {
        // Rejects out-of-range indices, free slots and internal nodes, so a stale handle is caught
        // only until its slot is reused.
        if (proxy < 0 || proxy >= nodes.Length || nodes[proxy].Height != 0)
            throw new ArgumentOutOfRangeException(nameof(proxy), proxy, "Not a live item handle.");
    }
}
