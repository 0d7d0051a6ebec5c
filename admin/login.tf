<html>
<head>
<title>fenvozo administration - Log in</title>
<link rel="stylesheet" href="/docs/admin.css">
</head>
<body>
<h1>Log in</h1>
<form method="post" action="/admin">
<input type="hidden" name="form" value="login">
<div class="error">%error_message%</div>
<table class="fields">
<tr><td>Username</td><td><input type="text" name="id" value="%username%" size="40"></td></tr>
<tr><td>Password</td><td><input type="password" name="pw" value="%password%" size="40"></td></tr>
</table>
<p>
<input type="submit" name="action" value="OK">
</p>
</form>
<p><a href="/docs/admin_login.html">Help</a></p>
</body>
</html>
