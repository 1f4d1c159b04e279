/*
 * Creates and checks salted MD5 password hashes. CreateHash hashes the password bytes followed by
 * a random salt and stores the hash with the salt appended, encoded. ValidateHash decodes a stored
 * value, splits off the trailing salt, rehashes the input with it and compares the result with the
 * leading hash bytes.
 */
namespace OBVITIX.Auth {
    using System;
    using System.Text;

	using OBVITIX.Util;

	/// <summary>
	/// パスワードのハッシュ値を作るユーティリティ
	/// </summary>
	public class PasswordHashSMD5 : AbstractPasswordHash {
		public PasswordHashSMD5() { }

		/// <summary>
		/// 入力にランダムなsaltを付けてMD5ハッシュを求め、ハッシュとsaltを結合してエンコードした文字列を返却
		/// </summary>
		/// <param name="input"></param>
		/// <returns></returns>
		public override string CreateHash(string input) {

			// A new salt on each call means the same password gives a different stored string
			// every time.
			byte[] randsalt = Hash.GenerateRandom(saltLength);

			byte[] inputBytes = ByteArrayUtil.FromString(input);

			// パスワード＋salt
			byte[] saltedInput = Util.ConcatByteArray(inputBytes, randsalt);

			// MD5ハッシュを求める
			byte[] MD5Hash = Hash.MD5(saltedInput);

			// Hashしたパスワードにsaltを連結して、
			// passに入れるパスワードを求める
			return Encode(Util.ConcatByteArray(MD5Hash, randsalt));

		}

		// target：  pass上の値
		public override bool ValidateHash(string input, string target) {

			byte[] targetBytes = Decode(target);

			// The salt is the last saltLength bytes, the place where CreateHash appends it, and
			// everything before it is the hash.
			byte[] salt = ByteArrayUtil.Slice(targetBytes, targetBytes.Length - saltLength, saltLength);

			byte[] inputBytes = ByteArrayUtil.FromString(input);

			// The input must come before the salt, in the same order CreateHash used, or the
			// hashes never match.
			byte[] hash = Hash.MD5(Util.ConcatByteArray(inputBytes, salt));

			byte[] storedHash = ByteArrayUtil.Slice(targetBytes, 0, targetBytes.Length - saltLength);

			return ByteArrayUtil.Equals(hash, storedHash);
		}

	}
}
