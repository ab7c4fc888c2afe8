// These namespaces are imported (DummyGeneralCoulisseHandler, GeneralCoulisseHandler,
// FairyTaleCoulisseHandlerClick, ViewLevelHandler) but nothing the game calls lives in them.

namespace Common.Primitives {
}

namespace Common.LayoutUtils {
}

namespace Common.Extensions {
}
