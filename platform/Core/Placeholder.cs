namespace Ufida.T.EAP.Aop { public static class Placeholder {} }
