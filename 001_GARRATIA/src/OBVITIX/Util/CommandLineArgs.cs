/*
 * Splits the process command line into named arguments (those starting with "/", split at ":") and
 * unnamed ones, and answers lookups by name or by position. Parse fills both lists and must run
 * before any lookup. Named entries keep their order and duplicates, so GetNamed returns the first
 * value for a name while GetNamedList returns all of them.
 */
using System;
using System.Collections.Generic;

namespace OBVITIX.Util
{
   public class CommandLineArgs {
    List<KeyValuePair<string, string>> namedArguments;
    List<string> unnamedArguments;

    //コンストラクタ
    public CommandLineArgs() {
        namedArguments = new List<KeyValuePair<string, string>>();
        unnamedArguments = new List<string>();
    }

    /// <summary>
    /// コマンドラインの解析を行います。
    /// </summary>
    public void Parse() {
        string[] args = Environment.GetCommandLineArgs();
        // Index 0 of GetCommandLineArgs is the program itself, so parsing starts at 1. Parse only
        // appends, so calling it twice duplicates every entry.
        for (int n = 1; n < args.Length; n++) {
            string curArg = args[n];
            if (curArg.StartsWith("/")) {
                // 名前付き引数の処理
                string[] kv= StringUtil.SplitKeyValue(curArg, ":");
                // An argument whose key part is empty is dropped.
                if (kv[0] != "") {
                    KeyValuePair<string, string> arg = new KeyValuePair<string, string>(kv[0], kv[1]);
                    namedArguments.Add(arg);
                }
            }
            else {
                // 名前無し引数の処理
                unnamedArguments.Add(curArg.Trim());
            }
        }
    }

    //指定した名前を持つ引数を検索して、見つかった場合には位置を返す
    private int IndexOf(string name) {
        int idx = namedArguments.FindIndex( delegate(KeyValuePair<string, string> kv){
            // Names match exactly, with case-sensitive ordinal comparison.
            return (kv.Key == name);
        });
        return idx;
    }

    //指定した位置から、指定した名前を持つ引数を検索して、見つかった場合には位置を返す
    private int IndexOf(string name, int start) {
        int idx = namedArguments.FindIndex(start, delegate(KeyValuePair<string, string> kv) {
            return (kv.Key == name);
        });
        return idx;
    }

    /// <summary>
    /// 指定した名前が見つからなければfalseを返す。
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public bool ExistsName(string name) {
        return (IndexOf(name) >= 0);
    }

    /// <summary>
    /// 指定した名前の値を返す。見つからなければ空ストリングを返す
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public string GetNamed(string name) {
        int idx = IndexOf(name);
        if (idx < 0) return "";
        return namedArguments[idx].Value;
    }

    /// <summary>
    /// 名前の無い引数の値を指定された位置によって返す。位置が不正だった場合などは空文字を返す
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public string GetUnnamed(int index) {
        // Out-of-range positions return an empty string, which cannot be told apart from an
        // argument that was empty after trimming.
        if (index < 0) return "";
        if (index > unnamedArguments.Count -1) return "";
        return unnamedArguments[index];
    }

    /// <summary>
    /// 名前の指定されなかった引数の個数を返す。
    /// </summary>
    /// <returns></returns>
    public int GetUnnamedCount() {
        return unnamedArguments.Count;
    }

    /// <summary>
    /// 指定した名前を持つ引数の値のリストを返す
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public List<string> GetNamedList(string name) {
        List<string> result = new List<string>();
        // Each search resumes after the last hit. With entries for name k at positions 0 and 2 of
        // three, it finds 0, then 2 searching from index 1, then -1 searching from index 3, which
        // ends the loop.
        for (int n = IndexOf(name, 0); n >= 0; n = IndexOf(name, n+1)) {
            result.Add(namedArguments[n].Value);
        }
        return result;
    }
  }

}
