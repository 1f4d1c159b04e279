// UIHelper.BuildFieldCheckScript (pageBase.cs) が出力するチェック用スクリプトから呼ばれる関数群

// チェックで見つかったエラーメッセージ
var ValidationMessage = "";

// 必須入力チェック
function CheckRequired(value) {
	return Trim(value) != "";
}

// 前後の空白（全角空白を含む）を取り除く
function Trim(value) {
	return value.replace(/^[\s\u3000]+|[\s\u3000]+$/g, "");
}

// 全角英数記号を半角に変換する
function ToNarrow(value) {
	return value.replace(/[\uFF01-\uFF5E]/g, function (c) {
		return String.fromCharCode(c.charCodeAt(0) - 0xFEE0);
	}).replace(/\u3000/g, " ");
}

// 数値チェック（precision: 全体の桁数、scale: 小数部の桁数）
function CheckDecimal(value, precision, scale) {
	var m = /^[-+]?(\d*)(\.(\d*))?$/.exec(value);
	if (m == null || (m[1] + (m[3] || "")) == "") return false;
	if (m[1].replace(/^0+/, "").length > precision - scale) return false;
	return (m[3] || "").length <= scale;
}

// 日付チェック（yyyy/MM/dd、precision が 10 を超える場合は HH:mm[:ss] を付けてもよい）
function CheckDate(value, precision) {
	var m = /^(\d{4})[\/-](\d{1,2})[\/-](\d{1,2})(?: (\d{1,2}):(\d{2})(?::(\d{2}))?)?$/.exec(value);
	if (m == null) return false;
	if (m[4] != null && precision <= 10) return false;
	var d = new Date(m[1], m[2] - 1, m[3], m[4] || 0, m[5] || 0, m[6] || 0);
	return d.getFullYear() == m[1] && d.getMonth() == m[2] - 1 && d.getDate() == m[3]
		&& d.getHours() == (m[4] || 0) && d.getMinutes() == (m[5] || 0) && d.getSeconds() == (m[6] || 0);
}

// 文字列長チェック（半角1バイト、全角2バイトで数える）
function CheckString(value, precision) {
	var length = 0;
	for (var i = 0; i < value.length; i++) {
		var c = value.charCodeAt(i);
		length += (c <= 0x7E || (c >= 0xFF61 && c <= 0xFF9F)) ? 1 : 2;
	}
	return length <= precision;
}
