using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// アセンブリ (アセンブリ name と version 以外) に関連付けられている情報を変更します。

[assembly: AssemblyTitle("PrivaDor")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyVersion("1.2.1.0")]


// ComVisible を false に設定すると、このアセンブリ内の型はコンポーネント ソフトウェアから
// 参照できなくなります。
// COM からこのアセンブリ内の型にアクセスする必要がある場合は、
// その型の ComVisible 属性を true に設定してください。
[assembly: ComVisible(false)]
