/*
 * Parses enemy set table XML into an EnemySetTable asset: every element named entry under the root
 * becomes one row holding name, ctrlcmd, five queue cells and spdcmd, stored in document order in
 * table.inner for ScanEnemySetTable to read by index. Null text or any exception while parsing
 * returns null instead of a table.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;

public class EnemySetTableLoader {
    /// <summary>
    /// 敵出現テーブルをテキストから生成する。
    /// </summary>
    /// <param name="text">テキスト</param>
    /// <returns>敵出現テーブル</returns>
    public static EnemySetTable CreateEnemySetTableFromText(string text) {
        // Returns before any asset is created.
        if (text == null) {
            return null;
        }

        EnemySetTable table = ScriptableObject.CreateInstance<EnemySetTable>();
        List<EnemySetTableInnerClass> list = new List<EnemySetTableInnerClass>();

        try {
            XmlDocument rootDoc = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the text are not fetched.
            rootDoc.XmlResolver = null;
            rootDoc.Load(new StringReader(text));
            XmlElement rootElement = rootDoc.DocumentElement;
            if (rootElement.HasChildNodes) {
                // Only direct children of the root named entry count; other nodes and entries with
                // no children are skipped.
                foreach (XmlNode stage in rootElement.ChildNodes) {
                    if (stage.Name != "entry") {
                        continue;
                    }
                    if (!stage.HasChildNodes) {
                        continue;
                    }
                    // Fields that are missing or not plain text stay as empty strings.
                    // ScanEnemySetTable treats an empty queue as an empty lane; a missing ctrlcmd
                    // is a count of 0, so the row spawns on the turn of the row before it.
                    string name = "0";
                    string ctrlcmd = "0";
                    string queue0 = String.Empty;
                    string queue1 = String.Empty;
                    string queue2 = String.Empty;
                    string queue3 = String.Empty;
                    string queue4 = String.Empty;
                    string spdcmd = String.Empty;

                    // When a field appears more than once in an entry, the last text value wins;
                    // unknown child names are ignored.
                    foreach (XmlNode child in stage.ChildNodes) {
                        if (child.Name == "name" && IsTextNode(child)) {
                            name = child.ChildNodes[0].Value;
                        }
                        if (child.Name == "ctrlcmd" && IsTextNode(child)) {
                            ctrlcmd = child.ChildNodes[0].Value;
                        }
                        if (child.Name == "queue0" && IsTextNode(child)) {
                            queue0 = child.ChildNodes[0].Value;
                        }
                        if (child.Name == "queue1" && IsTextNode(child)) {
                            queue1 = child.ChildNodes[0].Value;
                        }
                        if (child.Name == "queue2" && IsTextNode(child)) {
                            queue2 = child.ChildNodes[0].Value;
                        }
                        if (child.Name == "queue3" && IsTextNode(child)) {
                            queue3 = child.ChildNodes[0].Value;
                        }
                        if (child.Name == "queue4" && IsTextNode(child)) {
                            queue4 = child.ChildNodes[0].Value;
                        }
                        if (child.Name == "spdcmd" && IsTextNode(child)) {
                            spdcmd = child.ChildNodes[0].Value;
                        }
                    }

                    EnemySetTableInnerClass inclass = null;

                    if (inclass == null) {
                        // A new row object is created for every entry, so rows never share state.
                        inclass = ScriptableObject.CreateInstance<EnemySetTableInnerClass>();
                    }
                    inclass.name = name;
                    inclass.ctrlcmd = ctrlcmd;
                    inclass.queue0 = queue0;
                    inclass.queue1 = queue1;
                    inclass.queue2 = queue2;
                    inclass.queue3 = queue3;
                    inclass.queue4 = queue4;
                    inclass.spdcmd = spdcmd;

                    list.Add(inclass);
                }
            }
        }
        catch (Exception e) {
            // Any failure, such as malformed XML, logs the exception type and message and discards
            // the rows read so far.
            Debug.Log(e.GetType() + ": " + e.Message);
            return null;
        }

        // With no entry elements, inner is an empty array.
        table.inner = new EnemySetTableInnerClass[list.Count];
        list.CopyTo(table.inner);
        return table;
    }

    /// <summary>
    /// 指定ノードがテキストノードかどうか。
    /// </summary>
    /// <param name="node">XMLノード</param>
    /// <returns>true:テキストノード。false:テキストノードではない。</returns>
    private static bool IsTextNode(XmlNode node) {
        // 子要素が「１つ」あって「文字列」が入っているかどうか
        return node.HasChildNodes && node.ChildNodes.Count == 1 && node.ChildNodes[0].NodeType.ToString() == "Text";
    }
}
