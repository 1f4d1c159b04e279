/*
 * Presents a sequence of a derived type as a sequence of its base type by yielding each element
 * through an implicit upcast. The source sequence is stored, not copied, and is enumerated afresh
 * on each GetEnumerator call, so later changes to it show through.
 */
using System.Collections;
using System.Collections.Generic;

using OBVITIX.Log;

namespace OBVITIX.Util
{
    /// <summary>
    /// 列挙可能な別の型を、指定の型のEnumerableの型に設定しなおすクラス
    /// </summary>
    /// <typeparam name="TSubClass">渡される列挙可能な型</typeparam>
    /// <typeparam name="TBaseClass">渡す列挙可能な型</typeparam>
    public class RepackEnumerable<TSubClass, TBaseClass> : IEnumerable<TBaseClass>
        where TSubClass : TBaseClass
    {
        /// <summary>
        /// キャストされる列挙可能な型のオブジェクト
        /// </summary>
        private IEnumerable<TSubClass> subClassEnumerable;


        /// <summary>
        /// 列挙可能な型をキャストして取り出します。
        /// </summary>
        /// <param name="input">渡されるオブジェクト。</param>
        public RepackEnumerable(IEnumerable<TSubClass> input)
        {
            subClassEnumerable = input;
        }

        /// <summary>
        /// 列挙の開始。
        /// </summary>
        /// <returns></returns>
        public IEnumerator<TBaseClass> GetEnumerator()
        {
            // Lazy: the source is not read until the first MoveNext.
            foreach (TSubClass item in subClassEnumerable)
                yield return item;
        }

        /// <summary>
        /// 列挙の開始。
        /// </summary>
        /// <returns></returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            // The non-generic path hands out the source's own enumerator directly.
            return subClassEnumerable.GetEnumerator();
        }
    }
}
