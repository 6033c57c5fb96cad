using System;
using System.Threading.Tasks;

namespace torvemex
{
    public class jsonProfile
    {
        /// ユーザー情報
        jsonUser m_param = new jsonUser();

            // コンストラクタ
        public jsonProfile()
        {
            // Loads the stored user, if any, from the documents area under jsonUser.NAME.
            var buf = Storage.read(e_StoragePath.DOCUMENTS, jsonUser.NAME);
            // When nothing is stored, m_param stays a new empty user, which the first write saves.
            if(buf != null)
            {
                m_param = (jsonUser)Json.buf2Json<jsonUser>(buf);
            }
        }

        /// <summary>
        /// プロフィール情報に記入
        /// </summary>
        /// <param name="name">ユーザー名.</param>
        /// <param name="fid">Facebook Id.</param>
        /// <param name="icon">Icon.</param>
        /// <param name="update">If set to <c>true</c> update.</param>
        public async Task setProfileFBWrite(string name,string fid,string icon,bool update)
        {
            // The name is overwritten only when it is still "" or update is true. The
            // non-short-circuit | still evaluates Equals, so UserName must not be null even when
            // update is true.
            if (m_param.UserName.Equals("") | update)
            {
                m_param.UserName = name;
            }
            if (m_param.UserFB.Equals("") | update)
            {
                m_param.UserFB = fid;
            }
            // Saves the whole user object under jsonUser.NAME, replacing the previous file, so the
            // name and id land in one write.
            Storage.write(Json.json2Buf(m_param), e_StoragePath.DOCUMENTS, jsonUser.NAME);
            await Task.Delay(10);

        }

        /// <summary>
        /// プロフィール情報に記入
        /// </summary>
        /// <param name="name">ユーザー名.</param>
        /// <param name="tid">Twitter Id.</param>
        /// <param name="icon">Icon.</param>
        /// <param name="update">If set to <c>true</c> update.</param>
        public async Task setProfileTWWrite(string name, string tid, string icon, bool update)
        {
            if (m_param.UserName.Equals("") | update)
            {
                m_param.UserName = name;
            }
            if (m_param.UserTW.Equals("") | update)
            {
                m_param.UserTW = tid;
            }
            Storage.write(Json.json2Buf(m_param), e_StoragePath.DOCUMENTS, jsonUser.NAME);
            await Task.Delay(10);
        }

		/// <summary>
		/// ファイルを削除
		/// </summary>
        public void remove()
        {
            // Only the file is removed; m_param keeps its values in memory. A later write on this
            // instance recreates the file from them.
            Storage.delete(e_StoragePath.DOCUMENTS, jsonUser.NAME);
        }

	}
}
