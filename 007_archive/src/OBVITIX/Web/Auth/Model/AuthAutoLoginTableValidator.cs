using System;
using OBVITIX.Util ;
using OBVITIX.Models;



namespace OBVITIX.Web.Auth.Model {
	/// <summary>
	/// 自動ログインをチェックするクラスです。
	/// </summary>
	/// <example>
	/// <code lang="cs">
	/// AuthAutoLoginRow row = new AuthAutoLoginRow() ;
	/// AuthAutoLoginValidator validator = new AuthAutoLoginValidator(row) ;
	/// // 入力されたログインIDの値を15文字に設定する
	/// validator.LoginId.MaxLength = 15 ;
	/// if( validator.Validate() ) {
	///     //
	/// }
	/// </code>
	/// </example>
    public class AuthAutoLoginTableValidator : Validator<AuthAutoLoginTableRow,AuthAutoLoginTableProperty> {
        public AuthAutoLoginTableValidator() : base() {
        }

        public AuthAutoLoginTableValidator(AuthAutoLoginTableRow target) : base(target) {
        }

        public AuthAutoLoginTableValidator(AuthAutoLoginTableRow target,AuthAutoLoginTableProperty property) : base(target ,property) {
        }

    }

	[Serializable]
	public class AuthAutoLoginValidator : AuthAutoLoginTableValidator {
        public AuthAutoLoginValidator() : base() {
        }

		/// <summary>
		/// 検査対象の<see cref="AuthAutoLoginEntity"/>とプロパティオブジェクトの<see cref="AuthAutoLoginProperty"/>を生成し、
		/// メンバ変数に格納するコンストラクタメソッドです
		/// </summary>
		/// <param name="target">検査対象の<see cref="AuthAutoLoginEntity"/></param>
		/// <remarks>なおプロパティオブジェクトの<see cref="AuthAutoLoginProperty"/>は新規生成されます</remarks>
        public AuthAutoLoginValidator(AuthAutoLoginEntity target) : base(target) {
			// Runs after the base constructor and gives this validator a fresh
			// AuthAutoLoginTableProperty, replacing whatever property the base may have set.
			property = new AuthAutoLoginTableProperty();
        }

		/// <summary>
		/// 検査対象の<see cref="AuthAutoLoginEntity"/>とプロパティオブジェクトの<see cref="AuthAutoLoginProperty"/>を受け取り、
		/// メンバ変数に格納するコンストラクタメソッドです
		/// </summary>
		/// <param name="target">検査対象の<see cref="AuthAutoLoginEntity"/></param>
		/// <param name="property">プロパティオブジェクトの<see cref="AuthAutoLoginProperty"/></param>
		public AuthAutoLoginValidator(AuthAutoLoginEntity target,AuthAutoLoginTableProperty property) : base(target ,property) {
			// Both fields are assigned again after being passed to the base constructor, so they
			// end up holding exactly the arguments.
			this.target = target;
			this.property = property;
        }

		/// <summary>
		/// 入力された値を検証するメソッドです。
		/// 検証に失敗した場合は、detailにエラーメッセージが格納されます。
		/// また検証に失敗した場合はfalse、成功した場合はtrueが返されます。
		/// </summary>
		/// <returns>true - 検証に成功した場合、false - 検証に失敗した場合</returns>
        public override bool Validate() {
            bool success = true;
            // Base validation runs first, and its failure returns false at once. This override
            // adds no checks of its own after that point.
            if (!base.Validate()) {
                return false;
            }
			AuthAutoLoginEntity column = (AuthAutoLoginEntity)target;

            return success;
            
        }


	}
}
