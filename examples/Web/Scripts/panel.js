// Controls.aspx の PopupPanel/OverlayPanel が $create するクライアント側クラス（閉じるボタンで隠すだけ）
Type.registerNamespace("Example");
Example.Panel = function (element) {
	Example.Panel.initializeBase(this, [element]);
	this.controlId = "";
	this.helpUrl = "";
	this.helpWindowTarget = "";
	this.config = {};
};
Example.Panel.prototype = {
	initialize: function () {
		Example.Panel.callBaseMethod(this, "initialize");
		var element = this.get_element();
		var close = document.getElementById(element.id + "_closeButton") || element.querySelector(".closebutton");
		if (close) $addHandler(close, "click", function () { element.style.display = "none"; });
	}
};
Example.Panel.registerClass("Example.Panel", Sys.UI.Control);
if (typeof (Sys) !== "undefined") Sys.Application.notifyScriptLoaded();
