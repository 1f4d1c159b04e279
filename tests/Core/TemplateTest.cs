/*
 * Checks TemplateTextParser. Render fills one template that uses plain keywords, keywords with
 * number and date formats, a zero-padded code, a List with a delimiter, a Repeat block, If/Else, a
 * comment tag and the SystemDate function, and renders it for a given total. The other tests show
 * that If is evaluated again per repeat row and per getText call, and that unknown tags render as
 * nothing.
 */
using System;
using System.Collections.Generic;
using OBVITIX.TemplateTextParser;
using Xunit;

namespace Tests.Core
{
    public class TemplateTest
    {
        private const string Template = "Dear [%name],\nTotal: [%Keyword:total format=\"#,##0\"] on [%Keyword:day format=\"yyyy-MM-dd\"] No.[%code:0000]\n"
            + "Items: [%List:items delimiter=\"/\"]\n[%Repeat:rows]- [%item] x[%qty:00]\n[%EndRepeat]"
            + "[%If:total > 1000]\nbig\n[%Else]\nsmall\n[%EndIf]\n[%* note]\nBy [%Function:SystemDate yyyy]";

        /// <summary>
        /// Row 0 gets item and qty. Index -1 adds the next row, which index 1 then reaches; the
        /// expected "- pen x03" then "- ink x12" shows this.
        /// </summary>
        private static string Render(int total)
        {
            TemplateTextParser p = new TemplateTextParser(Template);
            p.addKeyword("name", "山田");
            p.addKeywordDictionary(new Dictionary<string, object> { { "total", total }, { "day", new DateTime(2024, 5, 6) }, { "code", "42" } });
            p.addKeyword("items", new List<string> { "pen", "ink" });
            p.addRepeatKeyword("rows", 0, "item", "pen");
            p.addRepeatKeyword("rows", 0, "qty", 3);
            p.addRepeatKeyword("rows", -1, "item", "ink");
            p.addRepeatKeyword("rows", 1, "qty", 12);
            return p.getText();
        }

        [Fact]
        public void RendersKeywordsFormatsListsRepeatIfElseAndDate()
        {
            // 12345 with #,##0 gives 12,345 and passes "> 1000", so "big" appears; 500 gives
            // "small". The string "42" with 0000 gives 0042. The comment tag leaves nothing, and
            // the line break after each control or comment tag is dropped.
            Assert.Equal("Dear 山田,\nTotal: 12,345 on 2024-05-06 No.0042\nItems: pen/ink\n- pen x03\n- ink x12\nbig\nBy " + DateTime.Now.Year, Render(12345));
            Assert.Equal("Dear 山田,\nTotal: 500 on 2024-05-06 No.0042\nItems: pen/ink\n- pen x03\n- ink x12\nsmall\nBy " + DateTime.Now.Year, Render(500));
        }

        [Fact]
        public void IfReadsEachRowAndEachCallAfresh()
        {
            TemplateTextParser p = new TemplateTextParser("[%Repeat:rows][%name]:[%If:qty > 1]many[%Else]one[%EndIf] [%EndRepeat]"
                + "[%If:a == b]same[%Else]differ[%EndIf] [%If:none != 1]unset[%EndIf]");
            p.addRepeatKeyword("rows", 0, "name", "a");
            p.addRepeatKeyword("rows", 0, "qty", 3);
            p.addRepeatKeyword("rows", -1, "name", "b");
            p.addKeyword("a", 1);
            p.addKeyword("b", 1);
            // Row b has no qty, so its If is false. "a == b" compares 1 with 1. The unset "none"
            // is not equal to 1.
            Assert.Equal("a:many b:one same unset", p.getText());
            p.addKeyword("b", 2);
            // Setting b again replaces its value, and the next getText reads the new one.
            Assert.Equal("a:many b:one differ unset", p.getText());
        }

        [Fact]
        public void UnknownTagsRenderEmpty()
        {
            // Here the unset keyword counts as equal to null, so "d" is rendered.
            TemplateTextParser p = new TemplateTextParser("a[%Nothing]b[%Foo:bar]c[%If:none == null]d[%EndIf]e");
            Assert.Equal("abcde", p.getText());
        }
    }
}
