; Hello.j - the library's example Jasmin class
.source Hello.j
.bytecode 61.0
.class public Hello
.super java/lang/Object

.method public <init>()V
  .limit stack 1
  .limit locals 1
  aload_0
  invokespecial java/lang/Object/<init>()V
  return
.end method

.method public static main([Ljava/lang/String;)V
  .limit stack 2
  .limit locals 2
  iconst_0
  istore_1
Loop:
  iload_1
  iconst_3
  if_icmpge Done
  getstatic java/lang/System/out Ljava/io/PrintStream;
  ldc "Hello from Jasmin"
  invokevirtual java/io/PrintStream/println(Ljava/lang/String;)V
  iinc 1 1
  goto Loop
Done:
  return
.end method
