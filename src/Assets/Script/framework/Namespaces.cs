// 旧模块的命名空间, 其中的类型已合并到全局, 保留命名空间供原有的 using 使用
namespace Common { }
namespace Framework.State { }
namespace Framework.WWW { }
namespace JSONClass { }
namespace LoginModel { }
namespace PVPWorld { }
namespace Protocol { }
