/*
 * Walks trees depth-first in pre-order, so each node comes before its descendants.
 * GetNodeAndDescendants builds a sequence by recursing through a caller-supplied child selector,
 * optionally projecting each node. TreeAction instead runs an action at once on every node
 * together with its depth, with the given roots at level 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRINOVIO.Common.Collections.Tree;

namespace BRINOVIO.Common.Collections.Extensions
{
    public static class TraverseTreeExtensions
    {
        public static IEnumerable<T> GetNodeAndDescendants<T>(this T obj, Func<T, IEnumerable<T>> GetChildItems)
        {
            // The root's children are fetched immediately, but deeper levels only as the sequence
            // is enumerated; the selector must not return null, or SelectMany throws.
            return new[] { obj }.Concat(GetChildItems(obj).SelectMany(child => child.GetNodeAndDescendants(GetChildItems)));
        }

        public static IEnumerable<T2> GetNodeAndDescendants<T, T2>(this T obj, Func<T, IEnumerable<T>> GetChildItems, Func<T, T2> GetProperty)
        {
            return new[] { GetProperty(obj) }.Concat(GetChildItems(obj).SelectMany(child => child.GetNodeAndDescendants(GetChildItems, GetProperty)));
        }
        [Obsolete("Use TreeAction<ITree<T>>")]
        public static void TreeAction(this IEnumerable<ITree> treeItems, Action<ITree, int> func, int level = 1)
        {
            var childLevel = level + 1;
            // A null collection counts as empty, so a node with null Children ends that branch;
            // roots get level 1, their children 2.
            foreach (var element in treeItems ?? Array.Empty<ITree>())
            {
                func(element, level);
                element.Children.TreeAction(func, childLevel);
            }
        }
        public static void TreeAction<T>(this IEnumerable<T> treeItems, Action<T, int> func, int level = 1)
            where T: ITree<T>
        {
            var childLevel = level + 1;
            // Same walk as the non-generic overload, but typed through ITree<T>.Children, so the
            // action receives T rather than ITree.
            foreach (var element in treeItems ?? Array.Empty<T>())
            {
                func(element, level);
                element.Children.TreeAction(func, childLevel);
            }
        }



    }
}
