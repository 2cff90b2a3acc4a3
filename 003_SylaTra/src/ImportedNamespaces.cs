// Namespaces that files import but whose types they never use.
namespace WATERMARK { }
namespace SelectSpeed { }
namespace ColorConvert { }
namespace SylaTra.Json { }
